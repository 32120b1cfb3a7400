/*
 * Builds a read-only mail preview in a grid cell and, under eye tracking, lets the gaze scroll it
 * line by line. In edit mode the cell shows only a labelled placeholder. Otherwise the constructor
 * assembles a header from Mail.SendContext (To, an optional CC line, subject and separator), then
 * appends the GridWriter text and Body2. A 50 ms DispatcherTimer calls TrackerScroll, which reads
 * the corrected gaze point and moves _linePosition. Clear stops that timer before the base
 * cleanup.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace GazeSpeaker
{
    public class CellControlMailToViewer : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ScreenArea _area;
        private Border _border;
        private TextBox _text;
        /// <summary>
        /// Zero-based index of the line last scrolled to; TrackerScroll keeps it between 0 and
        /// LineCount - 1.
        /// </summary>
        private int _linePosition = 0;
        /// <summary>
        /// Created for every instance but started only in eye-tracking mode, so in edit mode or any
        /// other input mode TrackerScroll never runs.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();

        public CellControlMailToViewer(System.Windows.Controls.Grid g, ScreenArea area, Boolean editMode) : base(g, area)
        {
            try
            {
                _area = area;

                // Edit mode builds only the placeholder and leaves _border and _text null.
                if (editMode)
                {
                    Label boxEmpty = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeMailToViewer);
                    Container.Children.Add(boxEmpty);
                }
                else
                {
                    _border = CellDisplayParts.Border(_area, GazeThemes.Theme.CellTypeWriter);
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
                    Container.Children.Add(_text);

                    // Contacts are walked twice. The first pass writes each IsTo contact on the To
                    // line and only records whether a copy recipient exists, so the CC line
                    // appears only when some contact has IsTo false. Each entry is written as
                    // "Name (email); ", so each line ends with that separator.
                    Boolean isCopy = false;
                    _text.Text += Localization.Strings.MailLabelTo + ": ";
                    foreach (MailContact contact in Mail.SendContext.Contacts)
                    {
                        if (contact.IsTo)
                            _text.Text += contact.Name + " (" + contact.Email + "); ";
                        else
                            isCopy = true;
                    }
                    _text.Text += Environment.NewLine;
                    if (isCopy)
                    {
                        _text.Text += Localization.Strings.MailLabelCC + ": ";
                        foreach (MailContact contact in Mail.SendContext.Contacts)
                        {
                            if (!contact.IsTo)
                                _text.Text += contact.Name + " (" + contact.Email + "); ";
                        }
                        _text.Text += Environment.NewLine;
                    }
                    _text.Text += Localization.Strings.MailLabelSubject + ": " + Mail.SendContext.Subject + Environment.NewLine;
                    _text.Text += Mail.Separator + Environment.NewLine;
                    // The body starts with the text GridWriter currently holds, followed directly
                    // by Body2 with nothing between them.
                    _text.Text += GridWriter.TextWriter() + Mail.SendContext.Body2;

                    timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                    timer.Tick += new EventHandler(TrackerScroll);
                    if (GazeSettings.Global.InputMode == (int)InputMode.EyeTracking) timer.Start();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failed build leaves in Container
                // whatever parts were already added.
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
                // The outer test includes all four edges, but the inner X test is strict, so a
                // gaze exactly on the left or right edge moves nothing.
                if (p.X >= _area.X && p.X <= _area.X + _area.W && p.Y >= _area.Y && p.Y <= _area.Y + _area.H)
                {
                    int delta = 0;
                    if (p.X > _area.X && p.X < _area.X + _area.W)
                    {
                        // The top 40% scrolls up, the bottom 20% scrolls down and the middle band
                        // does nothing. With Y=100 and H=500, a gaze at 250 gives 150 < 200, so
                        // -1; a gaze at 550 gives 450 > 400, so +1; a gaze at 400 gives 300, so no
                        // change. At 50 ms per tick, a steady gaze moves up to 20 lines a second.
                        if (p.Y - _area.Y < _area.H * 0.4) delta = -1;
                        else if (p.Y - _area.Y > _area.H * 0.8) delta = +1;
                        if (delta != 0)
                        {
                            _linePosition = Math.Max(0, Math.Min(_text.LineCount - 1, _linePosition + delta));
                            // On every move the box takes focus and the caret goes to the end of
                            // the text before ScrollToLine brings _linePosition into view.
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
                // Stopping first keeps later ticks from reaching _text once the base has cleared
                // the cell; stopping a timer that never started has no effect.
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
