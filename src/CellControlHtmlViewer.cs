using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Threading;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Shows Media.GetURL() in a hosted Windows Forms browser. In gaze input mode, while the HTML
    /// switch is in scroll mode, looking at the top or bottom of the cell scrolls the page; in
    /// click mode GridTracking clicks where the user looks instead.
    /// </summary>
    public class CellControlHtmlViewer : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ScreenArea _area;
        private System.Windows.Forms.Integration.WindowsFormsHost _host;
        private System.Windows.Forms.WebBrowser _browser;
        private double _scrollPosition = 0;
        private DispatcherTimer timer = new DispatcherTimer();

        public CellControlHtmlViewer(System.Windows.Controls.Grid g, ScreenArea area, bool editMode) : base(g, area)
        {
            try
            {
                _area = area;
                if (editMode)
                {
                    Label boxEmpty = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeHtmlViewer);
                    Container.Children.Add(boxEmpty);
                    return;
                }

                _host = CellDisplayParts.Host();
                Container.Children.Add(_host);
                _browser = CellDisplayParts.Browser(area, _host);
                _browser.ScrollBarsEnabled = true;
                _browser.ScriptErrorsSuppressed = true;
                _browser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(BrowserDocumentCompleted);

                string url = Media.GetURL();
                if (!string.IsNullOrEmpty(url)) _browser.Navigate(url);

                timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                timer.Tick += TrackerScroll;
                if (GazeSettings.Global.InputMode == (int)InputMode.EyeTracking) timer.Start();
            }
            catch (Exception ex)
            {
                log.Error("init", ex);
            }
        }

        /// <summary>
        /// Back to the previous page of the browser history; nothing when there is none.
        /// </summary>
        public void BrowserBack()
        {
            try
            {
                if (_browser != null && _browser.CanGoBack) _browser.GoBack();
            }
            catch (Exception ex)
            {
                log.Error("browser back", ex);
            }
        }

        /// <summary>
        /// Every new page, including one reached through a link, starts at the top.
        /// </summary>
        private void BrowserDocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            _scrollPosition = 0;
        }

        private void TrackerScroll(object sender, EventArgs e)
        {
            try
            {
                if (GridEngine.GetHtmlSwitch())
                    _scrollPosition = ScrollBrowser(_browser, _scrollPosition, GazePan(_area));
            }
            catch (Exception ex)
            {
                log.Error("tracker scroll", ex);
            }
        }

        /// <summary>
        /// Vertical scroll steps for the current gaze: 0 outside the area or in its middle
        /// 30%..70% band, otherwise one step per further 5% of the height, negative upwards.
        /// With H = 500 and the gaze 50 px from the top, (150 - 50) / 25 gives -4.
        /// </summary>
        private static int GazePan(ScreenArea area)
        {
            Point2D p = GazeTracker.GetGazePointCorrected();
            if (!area.IsIn(p)) return 0;
            double y = p.Y - area.Y;
            if (y < area.H * 0.3) return -(int)((area.H * 0.3 - y) / (area.H * 0.05));
            if (y > area.H * 0.7) return (int)((y - area.H * 0.7) / (area.H * 0.05));
            return 0;
        }

        /// <summary>
        /// Moves the page by pan steps of ScrollingSpeedHtml pixels, kept within the document, and
        /// returns the new position. A page not loaded yet is left alone.
        /// </summary>
        private static double ScrollBrowser(System.Windows.Forms.WebBrowser browser, double position, int pan)
        {
            if (pan == 0 || browser == null || browser.Document == null || browser.Document.Body == null) return position;
            int max = Math.Max(0, browser.Document.Body.ScrollRectangle.Height - browser.ClientSize.Height);
            position = Math.Max(0, Math.Min(max, position + pan * GazeSettings.User.ScrollingSpeedHtml));
            browser.Document.Window.ScrollTo(0, (int)position);
            return position;
        }

        /// <summary>
        /// Stops the scroll timer and releases the browser.
        /// </summary>
        public override void Clear()
        {
            try
            {
                timer.Stop();
                base.Clear();
                if (_host != null) _host.Dispose();
            }
            catch (Exception ex)
            {
                log.Error("clear", ex);
            }
        }
    }
}
