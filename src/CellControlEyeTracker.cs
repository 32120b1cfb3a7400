using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Eye tracker status: the cell colour follows the state (inactive, too far, too near, ok),
    /// the eyes are drawn where the tracker sees them and a message tells the user to move. A
    /// timer refreshes it; Clear stops the timer.
    /// </summary>
    public class CellControlEyeTracker : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private enum TrackerState
        {
            Inactive,
            TooFar,
            TooNear,
            Ok
        }

        /// <summary>
        /// Limits on the tracker depth, which runs from 0 (front of the track box) to 1 (back).
        /// A depth of 0 or less means the tracker gives none, and counts as ok.
        /// </summary>
        private const double NearLimit = 0.15;
        private const double FarLimit = 0.85;

        private ScreenArea _area;
        private Border _border;
        private TextBlock _text;
        private Ellipse _eyeLeft;
        private Ellipse _eyeRight;
        private DispatcherTimer timer = new DispatcherTimer();

        public CellControlEyeTracker(System.Windows.Controls.Grid g, ScreenArea area)
            : base(g, area)
        {
            try
            {
                _area = area;
                _border = CellDisplayParts.Border(area, GazeThemes.Theme.CellTypeEyeTrackerInactive);
                Container.Children.Add(_border);

                _eyeLeft = Eye();
                _eyeRight = Eye();
                Container.Children.Add(_eyeLeft);
                Container.Children.Add(_eyeRight);

                _text = CellDisplayParts.Text(area, "", 0.6);
                _text.Foreground = GazeThemes.Theme.CellTitle;
                _text.VerticalAlignment = VerticalAlignment.Bottom;
                Container.Children.Add(_text);
                Refresh();

                timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                timer.Tick += new EventHandler(TimerHandler);
                timer.Start();
            }
            catch (Exception e) { log.Error(e); }
        }

        private Ellipse Eye()
        {
            double size = Math.Min(_area.W, _area.H) * 0.12;
            Ellipse e = new Ellipse();
            e.Width = size;
            e.Height = size;
            e.Fill = GazeThemes.Theme.CellTitle;
            e.HorizontalAlignment = HorizontalAlignment.Left;
            e.VerticalAlignment = VerticalAlignment.Top;
            e.Visibility = Visibility.Hidden;
            return e;
        }

        /// <summary>
        /// LastMeasure exists only in eye tracker input mode, so nothing else is read in other modes.
        /// </summary>
        private TrackerState State()
        {
            if (GazeSettings.Global.InputMode != GazeSettings.SettingInputMode.EyeTracker) return TrackerState.Inactive;
            if (!GazeTracker.GazeTrackingActivated() || GazeTracker.LastMeasure == null) return TrackerState.Inactive;
            double z = GazeTracker.GetZ();
            if (z <= 0) return TrackerState.Ok;
            if (z < NearLimit) return TrackerState.TooNear;
            if (z > FarLimit) return TrackerState.TooFar;
            return TrackerState.Ok;
        }

        /// <summary>
        /// Eye positions are drawn only when normalized (0 to 1), as the Tobii tracker gives them.
        /// </summary>
        private void PlaceEye(Ellipse e, Point2D p, bool visible)
        {
            if (visible && p.X > 0 && p.X <= 1 && p.Y > 0 && p.Y <= 1)
            {
                e.Margin = new Thickness(p.X * _area.W - e.Width / 2, p.Y * _area.H - e.Height / 2, 0, 0);
                e.Visibility = Visibility.Visible;
            }
            else e.Visibility = Visibility.Hidden;
        }

        private void Refresh()
        {
            TrackerState state = State();
            switch (state)
            {
                case TrackerState.TooFar:
                    _border.Background = GazeThemes.Theme.CellTypeEyeTrackerTooFar;
                    _text.Text = Localization.Strings.MessageTrackerTooFar;
                    break;
                case TrackerState.TooNear:
                    _border.Background = GazeThemes.Theme.CellTypeEyeTrackerTooNear;
                    _text.Text = Localization.Strings.MessageTrackerTooNear;
                    break;
                case TrackerState.Ok:
                    _border.Background = GazeThemes.Theme.CellTypeEyeTrackerOk;
                    _text.Text = "";
                    break;
                default:
                    _border.Background = GazeThemes.Theme.CellTypeEyeTrackerInactive;
                    _text.Text = Localization.Strings.CellTypeEyeTracker;
                    break;
            }
            bool visible = state != TrackerState.Inactive;
            PlaceEye(_eyeLeft, visible ? GazeTracker.GetEyeLeft() : new Point2D(), visible);
            PlaceEye(_eyeRight, visible ? GazeTracker.GetEyeRight() : new Point2D(), visible);
        }

        void TimerHandler(object sender, EventArgs e)
        {
            try { Refresh(); }
            catch (Exception ex) { log.Error("timer handler", ex); }
        }

        public override void Clear()
        {
            try { timer.Stop(); base.Clear(); }
            catch (Exception e) { log.Error("clear", e); }
        }
    }
}
