/*
 * Builds a system button from a supplied frame image and title text. Return and clear-all buttons
 * also get a hidden lock icon and a function-key label, and they start a 500 ms dispatcher timer
 * that polls a GazeContext flag and shows the lock while that flag is set. Clear stops the timer
 * before the base cleanup, so the polling ends together with the cell.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GazeSpeaker
{
    public class CellControlSystem : CellControl
    {
        private Image _frame;
        private TextBlock _text;
        private TextBlock _Fkey;
        private Image _lock;

        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Each instance has its own timer, and it is started only for return or clear-all buttons.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();

        public CellControlSystem(System.Windows.Controls.Grid g, ScreenArea area, BitmapImage image, string text, bool isReturn = false, bool isClearAll = false)
            : base(g, area)
        {
            try
            {
                _text = CellDisplayParts.Text(area, text, 1);
                _text.Foreground = GazeThemes.Theme.CellTitle;
                _text.VerticalAlignment = GazeThemes.Theme.ButtonVerticalAlignment;
                _frame = CellDisplayParts.Frame(area, image);
                Container.Children.Add(_frame);
                Container.Children.Add(_text);
                // If both flags are true, isReturn takes priority in every step below, giving the
                // F2 label and the return handler.
                if (isReturn | isClearAll)
                {
                    _lock = CellDisplayParts.Frame(area, GazeThemes.Theme.ImageLock);
                    // The lock is 30% of the cell in each dimension, e.g. 60 by 30 for a 200 by
                    // 100 area.
                    _lock.Width = area.W * 0.3;
                    _lock.Height = area.H * 0.3;
                    _lock.Visibility = Visibility.Hidden;
                    Container.Children.Add(_lock);
                    if (isReturn) _Fkey = CellDisplayParts.Text(area, "F2", 0.5); else if (isClearAll) _Fkey = CellDisplayParts.Text(area, "F3", 0.5);
                    _Fkey.VerticalAlignment = VerticalAlignment.Top;
                    _Fkey.HorizontalAlignment = HorizontalAlignment.Right;
                    _Fkey.Background = Brushes.Transparent;
                    Container.Children.Add(_Fkey);
                    timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                    // Ticks run on the UI dispatcher, so the handlers can change _lock's
                    // visibility directly.
                    if (isReturn) timer.Tick += new EventHandler(TimerHandlerReturn); else if (isClearAll) timer.Tick += new EventHandler(TimerHandlerClearAll);
                    timer.Start();
                }
            }
            catch (Exception e) { log.Error(e); }
        }

        void TimerHandlerReturn(object sender, EventArgs e)
        {
            try
            {
                // The lock shows while GazeContext.stopReturn is true, and a change appears within
                // one 500 ms tick.
                if (GazeContext.stopReturn) _lock.Visibility = Visibility.Visible; else _lock.Visibility = Visibility.Hidden;
            }
            catch(Exception ex) { log.Error("timer handler return", ex); }
        }

        void TimerHandlerClearAll(object sender, EventArgs e)
        {
            try
            {
                if (GazeContext.stopClearAll) _lock.Visibility = Visibility.Visible; else _lock.Visibility = Visibility.Hidden;
            }
            catch (Exception ex) { log.Error("timer handler ClearAll", ex); }
        }

        public override void Clear()
        {
            try { timer.Stop(); base.Clear(); }
            catch (Exception e) { log.Error("clear", e); }
        }
    }
}
