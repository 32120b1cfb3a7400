using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Shows the selected received mail: a From / Date / Subject header above its body, the HTML
    /// part in a hosted browser when the mail has one, otherwise the plain text. First, Previous,
    /// Next and Last move the mail selection. In gaze input mode the body scrolls with the gaze
    /// (an HTML body only while the HTML switch is in scroll mode).
    /// </summary>
    public class CellControlMailViewer : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ScreenArea _area;
        private bool _editMode;
        private TextBox _text;
        private System.Windows.Forms.Integration.WindowsFormsHost _host;
        private System.Windows.Forms.WebBrowser _browser;
        private double _scrollPosition = 0;
        private DispatcherTimer timer = new DispatcherTimer();

        public CellControlMailViewer(System.Windows.Controls.Grid g, ScreenArea area, bool editMode) : base(g, area)
        {
            try
            {
                _area = area;
                _editMode = editMode;
                if (editMode)
                {
                    Label boxEmpty = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeMailViewer);
                    Container.Children.Add(boxEmpty);
                    return;
                }

                // Row 0 holds the header at its natural height, row 1 (1* by default) the body in
                // the rest.
                RowDefinition headerRow = new RowDefinition();
                headerRow.Height = GridLength.Auto;
                Container.RowDefinitions.Add(headerRow);
                Container.RowDefinitions.Add(new RowDefinition());
                MailRefresh();

                timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                timer.Tick += new EventHandler(TrackerScroll);
                if (GazeSettings.Global.InputMode == (int)InputMode.EyeTracking) timer.Start();
            }
            catch (Exception ex)
            {
                log.Error("init", ex);
            }
        }

        /// <summary>
        /// Rebuilds the cell from the mail currently selected in Mail.
        /// </summary>
        public void MailRefresh()
        {
            try
            {
                if (_editMode) return;
                ReleaseBody();
                Container.Children.Clear();
                _scrollPosition = 0;

                Border border = CellDisplayParts.Border(_area, GazeThemes.Theme.CellTypeWriter);
                border.CornerRadius = new CornerRadius(0);
                System.Windows.Controls.Grid.SetRowSpan(border, 2);
                Container.Children.Add(border);

                double fontSize = _area.H * 0.04 * GazeSettings.Global.WriterRatio;
                TextBlock header = CellDisplayParts.Text(_area,
                    Localization.Strings.MailLabelFrom + ": " + Mail.GetCurrentFrom() + Environment.NewLine
                    + Localization.Strings.MailLabelDate + ": " + Mail.GetCurrentDate() + Environment.NewLine
                    + Localization.Strings.MailLabelSubject + ": " + Mail.GetCurrentSubject() + Environment.NewLine
                    + Mail.Separator);
                header.FontSize = fontSize;
                header.TextAlignment = TextAlignment.Left;
                header.VerticalAlignment = VerticalAlignment.Top;
                header.FlowDirection = GazeLanguages.CurrentFlow();
                header.Padding = new Thickness(_area.W * 0.02, _area.H * 0.02, _area.W * 0.02, 0);
                Container.Children.Add(header);

                // Also marks the mail read, so it is fetched even when the HTML part is shown.
                string body = Mail.ReadMailSelect();
                if (Mail.IsHtml())
                {
                    _host = CellDisplayParts.Host();
                    System.Windows.Controls.Grid.SetRow(_host, 1);
                    Container.Children.Add(_host);
                    _browser = CellDisplayParts.Browser(_area, _host);
                    _browser.ScrollBarsEnabled = true;
                    _browser.ScriptErrorsSuppressed = true;
                    _browser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(BrowserDocumentCompleted);
                    _browser.Navigate(Mail.GetHtml());
                }
                else
                {
                    _text = CellDisplayParts.TextBox(_area, body);
                    _text.Height = double.NaN;
                    _text.FontSize = fontSize;
                    _text.FontWeight = FontWeights.Normal;
                    _text.VerticalAlignment = VerticalAlignment.Stretch;
                    _text.FlowDirection = GazeLanguages.CurrentFlow();
                    _text.Padding = new Thickness(_area.W * 0.02, 0, _area.W * 0.02, _area.H * 0.02);
                    _text.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    _text.IsReadOnly = true;
                    System.Windows.Controls.Grid.SetRow(_text, 1);
                    Container.Children.Add(_text);
                }
            }
            catch (Exception ex)
            {
                log.Error("mail refresh", ex);
            }
        }

        public override void First()
        {
            if (_editMode) return;
            Mail.MailReset();
            MailRefresh();
        }

        public override void Previous()
        {
            if (_editMode) return;
            Mail.MailPrec();
            MailRefresh();
        }

        public override void Next()
        {
            if (_editMode) return;
            Mail.MailNext();
            MailRefresh();
        }

        public override void Last()
        {
            if (_editMode) return;
            Mail.MailLast();
            MailRefresh();
        }

        /// <summary>
        /// Every new page, including one reached through a link, starts at the top.
        /// </summary>
        private void BrowserDocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            _scrollPosition = 0;
        }

        /// <summary>
        /// Gaze in the top or bottom 30% of the cell moves the body one ScrollingSpeedHtml step per
        /// further 5% of the height: 4 steps up at 50 px from the top of a 500 px cell.
        /// </summary>
        private void TrackerScroll(object sender, EventArgs e)
        {
            try
            {
                if (_browser == null && _text == null) return;
                if (_browser != null && !GridEngine.GetHtmlSwitch()) return;

                Point2D p = GazeTracker.GetGazePointCorrected();
                if (!_area.IsIn(p)) return;
                double y = p.Y - _area.Y;
                int pan = 0;
                if (y < _area.H * 0.3) pan = -(int)((_area.H * 0.3 - y) / (_area.H * 0.05));
                else if (y > _area.H * 0.7) pan = (int)((y - _area.H * 0.7) / (_area.H * 0.05));
                if (pan == 0) return;

                if (_browser != null)
                {
                    // A page not loaded yet is left alone.
                    if (_browser.Document == null || _browser.Document.Body == null) return;
                    double max = Math.Max(0, _browser.Document.Body.ScrollRectangle.Height - _browser.ClientSize.Height);
                    _scrollPosition = Math.Max(0, Math.Min(max, _scrollPosition + pan * GazeSettings.User.ScrollingSpeedHtml));
                    _browser.Document.Window.ScrollTo(0, (int)_scrollPosition);
                }
                else
                {
                    double max = Math.Max(0, _text.ExtentHeight - _text.ViewportHeight);
                    _scrollPosition = Math.Max(0, Math.Min(max, _scrollPosition + pan * GazeSettings.User.ScrollingSpeedHtml));
                    _text.ScrollToVerticalOffset(_scrollPosition);
                }
            }
            catch (Exception ex)
            {
                log.Error("tracker scroll", ex);
            }
        }

        /// <summary>
        /// Forgets the current body and releases its browser, if any.
        /// </summary>
        private void ReleaseBody()
        {
            _text = null;
            _browser = null;
            if (_host != null)
            {
                Container.Children.Remove(_host);
                _host.Dispose();
                _host = null;
            }
        }

        public override void Clear()
        {
            try
            {
                timer.Stop();
                base.Clear();
                ReleaseBody();
            }
            catch (Exception ex)
            {
                log.Error("clear", ex);
            }
        }
    }
}
