/*
 * Records eye-tracking sessions to files and plays them back. NewSession saves the user's settings
 * for the session and appends a line to a session index; SavePoint then appends one
 * semicolon-separated record per call to the session's log. Replay swaps in the recorded settings,
 * reads the log into memory and turns on replay mode; GetPoint is then called with rising elapsed
 * times to step through the records, and Restore returns to the remembered user. GetReplayList
 * reads the index so a session can be chosen.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;
using System.Reflection;

using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// One parsed log record; eye positions hold the integers as stored, which SavePoint wrote
    /// multiplied by 1000.
    /// </summary>
    class ReplayData
    {
        public long Elapsed = 0;
        public string Mode = "";
        public Point2D M = new Point2D();
        public Point2D LeftEye = new Point2D();
        public Point2D RightEye = new Point2D();
        public int Eye = 0;
        public Point2D GazeLeft = new Point2D();
        public Point2D GazeRight = new Point2D();
    }

    class ReplaySession
    {
        public int SessionId { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Kept as the text NewSession wrote, not parsed.
        /// </summary>
        public string Date { get; set; }
    }

    static class GazeReplay
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType); //!< For debugging.

        /// <summary>
        /// Set by Replay, cleared by NewSession and Restore.
        /// </summary>
        static bool ReplayMode = false;

        static Stopwatch Chrono = new Stopwatch();

        static List<ReplayData> ReplayList = new List<ReplayData>();

        /// <summary>
        /// User Id active before Replay, put back by Restore.
        /// </summary>
        static int RestoreId = 0;
        /// <summary>
        /// Position in ReplayList reached by GetPoint; it only moves forward until Replay resets
        /// it.
        /// </summary>
        static int ReplayIndex = 0;

        static IFormatProvider culture;

        const char Tab = '\t';

        public static void NewSession()
        {
            try
            {
                Chrono.Start();

                ReplayMode = false;

                // Saved under the session id so Replay and GetUserSettings can load the settings
                // active while recording.
                GazeSettings.User.Save(ReplayFileSettings(GazeSettings.Global.SessionId));

                culture = new System.Globalization.CultureInfo("en-US", true);

                using (StreamWriter w = new StreamWriter(ReplayFileList(), true))
                {
                    // Index line of session id, user id, local date and time, and user name,
                    // tab-separated, in the order GetReplayList reads.
                    w.WriteLine(GazeSettings.Global.SessionId.ToString() + Tab +
                        GazeSettings.User.Id.ToString() + Tab +
                        DateTime.Now.ToString() + Tab +
                        GazeSettings.User.Name);
                }
            }
            catch (Exception e)
            {
                log.Error("new session", e);
            }
        }

        public static void SavePoint(long elapsed, string action, Point2D M)
        {
            try
            {
                Point2D EyeLeft = new Point2D();
                Point2D EyeRight = new Point2D();
                int alternatingEye = 0;
                Point2D GazeLeft = new Point2D();
                Point2D GazeRight = new Point2D();
                // Without active tracking the eye and gaze fields come from freshly created
                // Point2D objects and an eye value of 0.
                if(GazeTracker.GazeTrackingActivated())
                {
                    EyeLeft = GazeTracker.GetEyeLeft();
                    EyeRight = GazeTracker.GetEyeRight();
                    alternatingEye = (int)GazeTracker.GetAlternatingEye();
                    GazeLeft = GazeTracker.GetGazePointLeft();
                    GazeRight = GazeTracker.GetGazePointRight();
                }

                using (StreamWriter w = new StreamWriter(ReplayFileLog(GazeSettings.Global.SessionId), true))
                {
                    // Thirteen fields: elapsed, action, mouse X and Y, left and right eye X and Y
                    // multiplied by 1000 and truncated (0.4567 becomes 456), alternating eye, then
                    // left and right gaze X and Y; Replay depends on these positions.
                    w.WriteLine(elapsed.ToString() + ";" + action + ";" + ((int)M.X).ToString() + ";" + ((int)M.Y).ToString() + ";" +
                     ((int)(EyeLeft.X * 1000)).ToString() + ";" + ((int)(EyeLeft.Y * 1000)).ToString() + ";" +
                     ((int)(EyeRight.X * 1000)).ToString() + ";" + ((int)(EyeRight.Y * 1000)).ToString() + ";" +
                      alternatingEye.ToString() + ";" +
                      ((int)GazeLeft.X).ToString() + ";" + ((int)GazeLeft.Y).ToString() + ";" + ((int)GazeRight.X).ToString() + ";" + ((int)GazeRight.Y).ToString());
                }
            }
            catch (Exception e)
            {
                log.Error("savePoint", e);
            }
        }

        public static UserSettings GetUserSettings(long sessionId)
        {
            // Returned even when loading fails, so callers always get an object.
            UserSettings USettings = new UserSettings();
            try
            {
                USettings.Load(ReplayFileSettings(sessionId));
            }
            catch (Exception e)
            {
                log.Error("get user sesstings", e);
            }
            return USettings;
        }

        public static void Replay(long sessionId)
        {
            try
            {
                RestoreId = GazeSettings.User.Id;
                ReplayMode = true;
                // The current user's settings are saved before the session's settings overwrite
                // them.
                GazeSettings.User.Save("");
                GazeSettings.User.Load(ReplayFileSettings(sessionId));
                ReplayList.Clear();
                ReplayIndex = 0;
                string[] lines = File.ReadAllLines(ReplayFileLog(sessionId), Encoding.Default);
                foreach (string line in lines)
                {
                    // Lines of one character or less are skipped; a record needs at least eight
                    // fields, takes the eye value when a ninth exists and the gaze points only
                    // when all thirteen exist, so shorter logs still load.
                    if (line.Length > 1)
                    {
                        string[] words = line.Split(';');
                        if (words.Length > 7)
                        {
                            ReplayData r = new ReplayData();
                            r.Elapsed = Utilities.LongParse(words[0]);
                            r.Mode = words[1];
                            r.M.X = Utilities.IntParse(words[2]);
                            r.M.Y = Utilities.IntParse(words[3]);
                            r.LeftEye.X = Utilities.IntParse(words[4]);
                            r.LeftEye.Y = Utilities.IntParse(words[5]);
                            r.RightEye.X = Utilities.IntParse(words[6]);
                            r.RightEye.Y = Utilities.IntParse(words[7]);
                            if (words.Length > 8) r.Eye = Utilities.IntParse(words[8]);
                            if (words.Length > 12)
                            {
                                r.GazeLeft.X = Utilities.IntParse(words[9]);
                                r.GazeLeft.Y = Utilities.IntParse(words[10]);
                                r.GazeRight.X = Utilities.IntParse(words[11]);
                                r.GazeRight.Y = Utilities.IntParse(words[12]);
                            }

                            ReplayList.Add(r);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("replay", e);
            }
        }

        public static List<ReplaySession> GetReplayList()
        {
            List<ReplaySession> Replays = new List<ReplaySession>();
            try
            {
                string[] lines = File.ReadAllLines(ReplayFileList(), Encoding.UTF8);
                foreach (string line in lines)
                {
                    if (line.Length > 1)
                    {
                        string[] colums = line.Split(Tab);
                        if (colums.Length > 3)
                        {
                            ReplaySession s = new ReplaySession();
                            s.SessionId = Utilities.IntParse(colums[0]);
                            s.UserId = Utilities.IntParse(colums[1]);
                            s.Date = colums[2];
                            s.UserName = colums[3];
                            // Inserted at the front so the list runs newest first, since
                            // NewSession appends.
                            Replays.Insert(0, s);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("replay list", e);
            }
            return Replays;
        }

        public static void GetPoint(long elapsed, ref string mode, ref Point2D M, ref Point2D EL, ref Point2D ER)
        {
            try
            {
               // Scans forward from the last position to the record whose span holds elapsed:
               // index 0 if elapsed is at or before its time, else i where the previous Elapsed <
               // elapsed <= this Elapsed. With times 100, 200, 300 and elapsed 150 it stops at 1.
               // The scan never goes back, so an elapsed smaller than the last call runs it to the
               // end.
               int i = ReplayIndex;
                while (i < ReplayList.Count)
                {
                    if (i == 0)
                    {
                        if (elapsed <= ReplayList[0].Elapsed) break;
                    }
                    else
                    {
                        if (elapsed > ReplayList[i - 1].Elapsed && elapsed <= ReplayList[i].Elapsed) break;
                    }
                    i++;
                }
                ReplayIndex = i;
                // Past the last record mode becomes "E" and the other ref values stay as passed;
                // ReplayIndex stays at the end, so later calls also give "E" until Replay reloads.
                if (ReplayIndex < ReplayList.Count)
                {
                    mode = ReplayList[ReplayIndex].Mode;
                    M = ReplayList[ReplayIndex].M;
                    EL = ReplayList[ReplayIndex].LeftEye;
                    ER = ReplayList[ReplayIndex].RightEye;
                }
                else mode = "E";
            }
            catch (Exception e)
            {
                log.Error("get point", e);
            }
        }

        public static bool IsReplayMode()
        {
            return ReplayMode;
        }

        static string ReplayFileSettings(long sessionId)
        {
            return Utilities.DirectorySessions + sessionId.ToString() + ".xml";
        }

        static string ReplayFileLog(long sessionId)
        {
            return Utilities.DirectorySessions + sessionId.ToString() + ".rpl";
        }

        static string ReplayFileList()
        {
            return Utilities.DirectorySessions + "sessions.txt";
        }

        public static void Restore()
        {
            try
            {
                // Turns off replay and reloads the user who was active when Replay began.
                ReplayMode = false;
                GazeSettings.User.Id = RestoreId;
                GazeSettings.User.Load("");
            }
            catch (Exception e)
            {
                log.Error("restore", e);
            }
        }
    }
}
