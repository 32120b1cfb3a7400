using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Shows the current time over the calendar colour or a specific frame. A timer refreshes it
    /// every second; Clear stops the timer.
    /// </summary>
    public class CellControlClock : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Border _border;
        private Image _frame;
        private TextBlock _text;
        private CultureInfo _culture;
        private DispatcherTimer timer = new DispatcherTimer();

        public CellControlClock(System.Windows.Controls.Grid g, ScreenArea area, string frame)
            : base(g, area)
        {
            try
            {
                // An empty frame selects the themed border, as for text cells.
                if (string.IsNullOrEmpty(frame))
                {
                    _border = CellDisplayParts.Border(area, GazeThemes.Theme.CellTypeCalendar);
                    Container.Children.Add(_border);
                }
                else
                {
                    _frame = CellDisplayParts.SpecificFrame(area, frame);
                    Container.Children.Add(_frame);
                }

                // The time is written with the short time pattern of the default language.
                _culture = new CultureInfo(GazeSettings.Global.DefaultLanguage);

                _text = CellDisplayParts.Text(area, "", 2);
                _text.Foreground = GazeThemes.Theme.CellTypeCalendarText;
                _text.VerticalAlignment = VerticalAlignment.Center;
                Container.Children.Add(_text);
                Refresh();

                timer.Interval = new TimeSpan(0, 0, 1);
                timer.Tick += new EventHandler(TimerHandler);
                timer.Start();
            }
            catch (Exception e) { log.Error(e); }
        }

        private void Refresh()
        {
            _text.Text = DateTime.Now.ToString("t", _culture);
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
