/*
 * Lists recorded gaze sessions, shows the selected one's log, recorded settings and a free-text
 * comment, and starts its replay. ReLoad fills the session list and selects the first entry,
 * SessionChanged then fills the panes for the chosen session, and comment edits go to a text file
 * per session. The shared list is indexed by the Sessions control's SelectedIndex, so both must
 * stay in step. Replay reloads colors, hands the session to GazeReplay, switches to the grid
 * window and centers the mouse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GazeSpeaker
{
    /// <summary>
    /// A setting name and its value, shown in the replay
    /// </summary>
    internal class SettingPair
    {
        /// <summary>
        /// One row of the Settings pane: a localized label and the setting's value as text.
        /// </summary>
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
    }

    /// <summary>
    /// Main GUI for the replay
    /// </summary>
    public partial class ReplayUI : Window
    {
        readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Sessions in the same order as the Sessions control, so SelectedIndex indexes straight
        /// into this list.
        /// </summary>
        List<ReplaySession> list = new List<ReplaySession>();
        private DispatcherTimer timer = new DispatcherTimer();

        public ReplayUI()
        {
            try
            {
                InitializeComponent();

                // The constructor passes true so the tracker is not loaded here; later reloads do
                // load it.
                ReLoad(true);
            }
            catch (Exception ex)
            {
                log.Error("main", ex);
            }
        }

        /// <summary>
        /// Reload list of replay sessions
        /// </summary>
        public void ReLoad(bool first = false)
        {
            try
            {
                // The old list is emptied before the new one replaces it as the control's item
                // source.
                if (list != null) list.Clear();
                list = GazeReplay.GetReplayList();

                Sessions.ItemsSource = list;
                // Selecting the first entry makes SessionChanged fill the panes, provided the
                // control raises that event for this change.
                Sessions.SelectedIndex = 0;

                if (!first) GazeTracker.Load();
            }
            catch (Exception ex)
            {
                log.Error("reload", ex);
            }
        }

        /// <summary>
        ///  Exit from the replay window
        /// </summary>
        private void Exit(object sender, RoutedEventArgs e)
        {
            try
            {
                Navigation.SwitchToMain(this);
            }
            catch (Exception ex)
            {
                log.Error("exit", ex);
            }
        }

        /// <summary>
        ///  Select another session
        /// </summary>
        private void SessionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (list.Count > 0)
                {
                    // avoid exceeding limits
                    Sessions.SelectedIndex = Math.Max(0, Math.Min(Sessions.SelectedIndex, list.Count));

                    // Session ids key the log, the recorded settings and the comment file.
                    var id = list[Sessions.SelectedIndex].SessionId;
                    // Logs and settings are refreshed only when a log exists for the session.
                    // Otherwise those panes keep the previous session's content; the comment is
                    // always the selected session's.
                    if (GazeLog.Exists(id))
                    {
                        SessionLogs.ItemsSource = GazeLog.Read(id);
                        Settings.ItemsSource = ReadSettings(id);
                    }
                    // An id with no comment file gives an empty comment box.
                    CommentLoad(id);
                }
            }
            catch (Exception ex)
            {
                log.Error("session changed", ex);
            }
        }

        /// <summary>
        ///  Read the user settings related to this session
        /// </summary>
        private List<SettingPair> ReadSettings(long sessionId)
        {
            // Stays empty when no settings were recorded for the session, and holds only the rows
            // added so far if a step throws.
            var list = new List<SettingPair>();

            try
            {
                // read settings dynamically collected
                UserSettings s = GazeReplay.GetUserSettings(sessionId);
                if (s != null)
                {
                    // Stays empty when the stored tracking method matches none of the four cases,
                    // so that row shows a blank value.
                    string method = "";
                    switch (s.TrackingEyeMethod)
                    {
                        case (int)GazeTracker.TrackingMethod.Left: method = Localization.Strings.MethodLeftEye; break;
                        case (int)GazeTracker.TrackingMethod.Right: method = Localization.Strings.MethodRightEye; break;
                        case (int)GazeTracker.TrackingMethod.Both: method = Localization.Strings.MethodBothEyes; break;
                        case (int)GazeTracker.TrackingMethod.Alternating: method = Localization.Strings.MethodAlternatingEyes; break;
                    }
                    // Rows appear in the order of these calls: tracking method, auto-center, then
                    // the four timings.
                    AddSettingValue(ref list, Localization.Strings.InputModeEyeTracking, method);
                    AddSettingValue(ref list, Localization.Strings.AutoCenter, s.AutoCenter.ToString());
                    AddSettingValue(ref list, Localization.Strings.TimingStart, s.TimingStart.ToString());
                    AddSettingValue(ref list, Localization.Strings.TimingClick, s.TimingClick.ToString());
                    AddSettingValue(ref list, Localization.Strings.TimingLost, s.TimingLost.ToString());
                    AddSettingValue(ref list, Localization.Strings.TimingWait, s.TimingWait.ToString());
                }
            }
            catch (Exception ex)
            {
                log.Error("read settings", ex);
            }

            // Errors are logged, never thrown, so the pane may show a partial list.
            return list;
        }

        private void AddSettingValue(ref List<SettingPair> list, string name, string val)
        {
            try
            {
                var pair = new SettingPair();
                pair.SettingName = name;
                pair.SettingValue = val;
                list.Add(pair);
            }
            catch (Exception ex)
            {
                log.Error("add setting", ex);
            }
        }

        /// <summary>
        ///  User enter/modify comments
        /// </summary>
        private void CommentChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (list.Count > 0)
                {
                    // avoid exceeding limits
                    Sessions.SelectedIndex = Math.Max(0, Math.Min(Sessions.SelectedIndex, list.Count));

                    var id = list[Sessions.SelectedIndex].SessionId;
                    // The comment is saved under the currently selected session, with the index
                    // clamped the same way as in SessionChanged.
                    CommentSave(id, Comments.Text);
                }
            }
            catch (Exception ex)
            {
                log.Error("comment changed", ex);
            }
        }

        /// <summary>
        ///  Load existing comment
        /// </summary>
        private void CommentLoad(long sessionId)
        {
            try
            {
                // With no file for the session the box is cleared, so an older session's comment
                // is not left showing.
                if (File.Exists(CommentFileName(sessionId)))
                {
                    Comments.Text = File.ReadAllText(CommentFileName(sessionId));
                }
                else Comments.Text = "";
            }
            catch (Exception ex)
            {
                log.Error("comment load", ex);
            }
        }

        /// <summary>
        ///  Save comment for a session
        /// </summary>
        private void CommentSave(long sessionId, string text)
        {
            try
            {
                // The false argument overwrites the file instead of appending, so the file always
                // holds just the latest text.
                using (StreamWriter outputFile = new StreamWriter(CommentFileName(sessionId), false))
                {
                    outputFile.Write(Comments.Text);
                }
            }
            catch (Exception ex)
            {
                log.Error("comment save", ex);
            }
        }

        /// <summary>
        ///  Returns the comment file for a session
        /// </summary>
        private string CommentFileName(long sessionId)
        {
            // The id alone names the file: session 42 gives "42.txt" in the sessions folder.
            return Utilities.DirectorySessions + sessionId.ToString() + ".txt";
        }

        /// <summary>
        /// Win32 call that moves the mouse pointer to screen coordinates X, Y.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool SetCursorPos(int X, int Y);

        /// <summary>
        ///  Launch replay
        /// </summary>
        private void Replay(object sender, RoutedEventArgs e)
        {
            try
            {
                // loads latest colors in cue to replay
                GazeContext.Load();

                var sessionId = list[Sessions.SelectedIndex].SessionId;
                // The replay is set up before the grid window opens, and the cursor is centered
                // after that: on a 1920 by 1080 primary screen it goes to 960, 540.
                GazeReplay.Replay(list[Sessions.SelectedIndex].SessionId);

                // go to grid ui for replay
                Navigation.SwitchToGrid();

                // center mouse cursor in window
                SetCursorPos((int)(SystemParameters.PrimaryScreenWidth / 2), (int)(SystemParameters.PrimaryScreenHeight / 2));
            }
            catch (Exception ex)
            {
                log.Error("replay", ex);
            }
        }
    }
}
