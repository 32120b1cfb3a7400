/*
 * Holds two note cells. CellControlNoteViewer shows the GridWriter text in a read-only box and,
 * under eye tracking, scrolls it by gaze with a 50 ms timer, as the mail preview does.
 * CellControlNoteAction turns an action name into a titled button image and reports, through its
 * ref callGrid, which grid should follow. For "NoteSave" it also shows a lock image that a 500 ms
 * timer toggles from GazeContext.stopClearAll. Each class stops its timer in Clear before the base
 * cleanup.
 */
using System;
using System.Reflection;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using log4net;

namespace GazeSpeaker
{
    public class CellControlNoteViewer : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ScreenArea _area;
        private Border _border;
        private TextBox _text;
        private Image _pin;
        private int _linePosition = 0;
        /// <summary>
        /// Started only in eye-tracking mode; otherwise TrackerScroll never runs.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();


        public CellControlNoteViewer(System.Windows.Controls.Grid g, ScreenArea area, Boolean editMode) : base(g, area)
        {
            try
            {
                _area = area;
                // Edit mode leaves _text null and the timer stopped.
                if (editMode)
                {
                    Label boxEmpty = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeNoteViewer);
                    Container.Children.Add(boxEmpty);
                }
                else
                {
                    _border = CellDisplayParts.Border(_area, GazeThemes.Theme.CellTypeNote);
                    _border.VerticalAlignment = VerticalAlignment.Top;
                    _border.CornerRadius = new CornerRadius(0);
                    _border.Margin = new Thickness(0, 0, 0, 0);
                    Container.Children.Add(_border);

                    _text = CellDisplayParts.TextBox(_area, "", 0.4 * GazeSettings.Global.WriterRatio / GazeSettings.Global.TextRatio);
                    _text.VerticalAlignment = VerticalAlignment.Top;
                    _text.TextAlignment = TextAlignment.Left;
                    _text.FlowDirection = GazeLanguages.CurrentFlow();
                    _text.FontWeight = FontWeights.Normal;
                    _text.Padding = new Thickness(_area.W * 0.02, _area.H * 0.02, _area.W * 0.02, _area.H * 0.02);
                    _text.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    _text.Margin = new Thickness(0, 0, 0, 0);
                    _linePosition = 0;
                    // The writer text is copied in once, at construction.
                    _text.Text = GridWriter.TextWriter();
                    Container.Children.Add(_text);

                    timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                    timer.Tick += new EventHandler(TrackerScroll);
                    if (GazeSettings.Global.InputMode == (int)InputMode.EyeTracking) timer.Start();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        public void TrackerScroll(object sender, EventArgs e)
        {
            try
            {
                // A text of fewer than two lines has nothing to scroll.
                if (_text.LineCount < 2) return;

                Point2D p = GazeTracker.GetGazePointCorrected();
                if (p.X >= _area.X && p.X <= _area.X + _area.W && p.Y >= _area.Y && p.Y <= _area.Y + _area.H)
                {
                    int delta = 0;
                    if (p.X > _area.X && p.X < _area.X + _area.W)
                    {
                        // The top 40% of the cell scrolls up one line per tick and the bottom 20%
                        // scrolls down one. With Y=0 and H=300, a gaze at 100 goes up (100 < 120),
                        // a gaze at 250 goes down (250 > 240) and a gaze at 180 does nothing.
                        if (p.Y - _area.Y < _area.H * 0.4) delta = -1;
                        else if (p.Y - _area.Y > _area.H * 0.8) delta = +1;
                        if (delta != 0) 
                        {
                            // Clamped to 0 .. LineCount - 1, so repeated ticks at either end leave
                            // the position unchanged.
                            _linePosition = Math.Max(0, Math.Min(_text.LineCount - 1, _linePosition + delta));
                            _text.Focus();
                            _text.CaretIndex = _text.Text.Length;
                            _text.ScrollToLine(_linePosition);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("tracker scroll", ex);
            }
        }

        public override void Clear()
        {
            try
            {
                // Stopping first keeps later ticks from reaching _text after the base has cleared
                // the cell.
                timer.Stop();
                base.Clear();
            }
            catch (Exception ex)
            {
                log.Error("clear", ex);
            }
        }
    }

    public class CellControlNoteAction : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private Image _frame;
        private TextBlock _text;
        private Image _lock;
        /// <summary>
        /// Started only for the NoteSave action.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
    
        public CellControlNoteAction(System.Windows.Controls.Grid g, ScreenArea area, String action, ref String callGrid) : base(g, area)
        {
            try
            {
                String text = "";
                BitmapImage image = new BitmapImage();
                // Reset first, so every action except NoteNew returns an empty callGrid, including
                // the default case and a build that throws after this line.
                callGrid = "";
                switch (action)
                {
                    case "NoteNew":
                        text = Localization.Strings.ActionNoteNew;
                        image = GazeThemes.Theme.ImageNoteNew;
                        // NoteNew is the only action that names a following grid.
                        callGrid = "noteViewer";
                        break;

                    case "NoteDelete":
                        text = Localization.Strings.ActionNoteDelete;
                        image = GazeThemes.Theme.ImageNoteDelete;
                        break;

                    case "NoteSave":
                        text = Localization.Strings.ActionNoteSave;
                        image = GazeThemes.Theme.ImageNoteSave;
                        // The lock overlay is 30% of the cell's width and height and starts
                        // hidden; TimerHandler shows or hides it.
                        _lock = CellDisplayParts.Frame(area, GazeThemes.Theme.ImageLock);
                        _lock.Width = area.W * 0.3;
                        _lock.Height = area.H * 0.3;
                        _lock.Visibility = Visibility.Hidden;
                        Container.Children.Add(_lock);
                        // Polled every 500 ms, so the lock follows stopClearAll with up to half a
                        // second of delay.
                        timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                        timer.Tick += new EventHandler(TimerHandler);
                        timer.Start();
                        break;

                    case "NoteExit":
                        text = Localization.Strings.ActionNoteExit;
                        image = GazeThemes.Theme.ImageNoteExit;
                        break;

                    case "NoteAddDate":
                        text = Localization.Strings.ActionNoteAddDate;
                        image = GazeThemes.Theme.ImageNoteAddDate;
                        break;

                    // An unknown action shows a placeholder labelled "Note Action" but still goes
                    // on to build the title and frame below, with an empty title and the
                    // BitmapImage created above.
                    default:
                        Label boxEmpty = CellDisplayParts.EmptyBox(area, "Note Action");
                        Container.Children.Add(boxEmpty);
                        break;
                }
                // The title uses a size factor of 1. The frame is added before it, so the title is
                // drawn over the image.
                _text = CellDisplayParts.Text(area, text, 1);
                _text.Foreground = GazeThemes.Theme.CellTitle;
                _text.VerticalAlignment = GazeThemes.Theme.ButtonVerticalAlignment;

                _frame = CellDisplayParts.Frame(area, image);
                Container.Children.Add(_frame);
                Container.Children.Add(_text);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        private void TimerHandler(object sender, EventArgs e)
        {
            try
            {
                // Visible while stopClearAll is true, hidden otherwise.
                if (GazeContext.stopClearAll) _lock.Visibility = Visibility.Visible;
                else _lock.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                log.Error("timer handler", ex);
            }
        }

        public override void Clear()
        {
            try
            {
                // For every action except NoteSave the timer never started, and stopping it has no
                // effect.
                timer.Stop();
                base.Clear();
            }
            catch (Exception ex)
            {
                log.Error("clear", ex);
            }
        }
    }
}
