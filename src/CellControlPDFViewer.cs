/*
 * Shows the document at Media.GetURL() in a WinForms WebBrowser hosted in the WPF cell and drives
 * it with synthetic input. In eye-tracking mode, a one-shot 5 s timer moves the Windows cursor to
 * the cell centre and sends a left click through user32, which gives the browser focus. The
 * navigation and zoom overrides then send keystrokes with SendKeys.SendWait, and these go to
 * whichever window has focus. Clear stops the timer before the base cleanup.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;

using log4net;
using System.Windows.Forms;
using System.Windows.Controls;

namespace GazeSpeaker
{
    public class CellControlPDFViewer : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ScreenArea _area;

        private System.Windows.Forms.Integration.WindowsFormsHost _host;
        private System.Windows.Forms.WebBrowser _browser;

        /// <summary>
        /// Flags for mouse_event. DoMouseClick combines the left-button down and up flags in a
        /// single call, giving a press and release at the current cursor position.
        /// </summary>
        private const UInt32 MOUSEEVENTF_LEFTDOWN = 0x0002;
        private const UInt32 MOUSEEVENTF_LEFTUP = 0x0004;
        private const UInt32 MOUSEEVENTF_RIGHTDOWN = 0x0008;
        private const UInt32 MOUSEEVENTF_RIGHTUP = 0x0010;

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void mouse_event(UInt32 dwFlags, UInt32 dx, UInt32 dy, UInt32 cButtons, UInt32 dwExtraInfo);

        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int X, int Y);

        /// <summary>
        /// Set to 5 s; its handler stops it, so it fires at most once per start.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        private String _url = "";
    
        public CellControlPDFViewer(System.Windows.Controls.Grid g, ScreenArea area, Boolean editMode) : base(g, area)
        {
            try
            {
                _area = area;

                if (editMode)
                {
                    System.Windows.Controls.Label boxEmpty = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypePDFViewer);
                    Container.Children.Add(boxEmpty);
                }
                else
                {
                    _host = CellDisplayParts.Host();
                    Container.Children.Add(_host);
                    _browser = CellDisplayParts.Browser(area, _host);
                    _browser.ScrollBarsEnabled = true;

                    _url = Media.GetURL();
                    // A URL that System.Uri cannot parse throws here; the error is logged and no
                    // timer is set up.
                    _browser.Url = new Uri(_url);
                    _browser.ScriptErrorsSuppressed = true;

                    timer.Interval = new TimeSpan(0, 0, 0, 0, 5000);
                    timer.Tick += new EventHandler(TrackerFocus);
                    if (GazeSettings.Global.InputMode == (int)InputMode.EyeTracking) timer.Start();
                }
            }
            catch (Exception ex)
            {
                log.Error("init", ex);
            }
        }

        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                MoveCursorToPoint(_area.X + _area.W / 2, _area.Y + _area.H / 2);
                DoMouseClick();
                _browser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(Browser_DocumentCompleted);
            }
            catch (Exception ex)
            {
                log.Error("document completed", ex);
            }
        }


        /// <summary>
        /// Counts page objects by scanning the whole file as text for "/Type /Page" followed by any
        /// character other than 's'. This leaves out the "/Type /Pages" tree nodes. The entire file
        /// is read into one string, and a file that cannot be opened or read returns 0 after
        /// logging.
        /// </summary>
        public int getNumberOfPdfPages(string fileName)
        {
            try
            {
                using (StreamReader sr = new StreamReader(System.IO.File.OpenRead(fileName)))
                {
                    System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"/Type\s*/Page[^s]");
                    System.Text.RegularExpressions.MatchCollection matches = regex.Matches(sr.ReadToEnd());

                    return matches.Count;
                }
            }
            catch (Exception ex)
            {
                log.Error("Get number pages", ex);
            }
            return 0;
        }


        public void TrackerScroll(object sender, EventArgs e)
        {
            try
            {
                Point2D p = GazeTracker.GetGazePointCorrected();
                if (p.X > _area.X && p.X < _area.X + _area.W && p.Y > _area.Y && p.Y < _area.Y + _area.H)
                {
                    // Bounds are strict. The top 30% sends one Up key per call and the part below
                    // 70% sends one Down key; the middle band sends nothing.
                    if (p.Y - _area.Y < _area.H * 0.3) System.Windows.Forms.SendKeys.SendWait("{UP}");
                    else if (p.Y - _area.Y > _area.H * 0.7) System.Windows.Forms.SendKeys.SendWait("{DOWN}");
                }
            }
            catch (Exception ex)
            {
                log.Error("scroll browser", ex);
            }
        }

        public void TrackerFocus(object sender, EventArgs e)
        {
            try
            {
                // Stopped first, so the focus click happens once per start.
                timer.Stop();
                // Cell centre in screen pixels, using integer division: X=200 and W=601 give 200 +
                // 300 = 500.
                MoveCursorToPoint(_area.X + _area.W / 2, _area.Y + _area.H / 2);
                DoMouseClick();
            }
            catch (Exception ex)
            {
                log.Error("tracker focus", ex);
            }
        }


        public override void ZoomMore()
        {
            try
            {
                // In SendKeys notation "^=" is Ctrl+= and "^-" is Ctrl+-. They are sent to the
                // focused window.
                System.Windows.Forms.SendKeys.SendWait("^=");
            }
            catch (Exception ex)
            {
                log.Error("zoom+", ex);
            }
        }

        public override void ZoomLess()
        {
            try
            {
                System.Windows.Forms.SendKeys.SendWait("^-");
            }
            catch (Exception ex)
            {
                log.Error("zoom-", ex);
            }
        }

        public override void First()
        {
            try
            {
                // Each paging override sends one key (HOME, PGUP, PGDN or END) to the focused
                // window.
                System.Windows.Forms.SendKeys.SendWait("{HOME}");
            }
            catch (Exception ex)
            {
                log.Error("first", ex);
            }
        }

        public override void Previous()
        {
            try
            {
                System.Windows.Forms.SendKeys.SendWait("{PGUP}");
            }
            catch (Exception ex)
            {
                log.Error("previous", ex);
            }
        }

        public override void Next()
        {
            try
            {
                System.Windows.Forms.SendKeys.SendWait("{PGDN}");
            }
            catch (Exception ex)
            {
                log.Error("next", ex);
            }
        }

        public override void Last()
        {
            try
            {
                System.Windows.Forms.SendKeys.SendWait("{END}");
            }
            catch (Exception ex)
            {
                log.Error("last", ex);
            }
        }

        public override void Clear()
        {
            try
            {
                timer.Stop();
                base.Clear();
            }
            catch (Exception ex)
            {
                log.Error("clear", ex);
            }
        }

        public void DoMouseClick()
        {
            try
            {
                // dx and dy are 0 and no move flag is set, so the click lands wherever the cursor
                // already is; MoveCursorToPoint must run first.
                mouse_event(MOUSEEVENTF_LEFTDOWN | MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
            }
            catch (Exception ex)
            {
                log.Error("do mouse click", ex);
            }
        }
        public  void MoveCursorToPoint(int x, int y)
        {
            try
            {
                SetCursorPos(x, y);
            }
            catch (Exception ex)
            {
                log.Error("move cursor", ex);
            }
        }
    }
}
