using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Mail box cell: the mail icon with its title, the number of unread mails and, when mails
    /// arrived since the last reading, how many are new. A timer follows the mail polling; Clear
    /// stops it.
    /// </summary>
    public class CellControlMyEmails : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Image _frame;
        private TextBlock _title;
        private TextBlock _unread;
        private TextBlock _new;
        private DispatcherTimer timer = new DispatcherTimer();

        public CellControlMyEmails(System.Windows.Controls.Grid g, ScreenArea area)
            : base(g, area)
        {
            try
            {
                _frame = CellDisplayParts.Frame(area, GazeThemes.Theme.ImageEmails);
                Container.Children.Add(_frame);

                _title = CellDisplayParts.Text(area, Localization.Strings.CellMyEmailsText, 1);
                _title.Foreground = GazeThemes.Theme.CellTitle;
                _title.VerticalAlignment = VerticalAlignment.Top;
                Container.Children.Add(_title);

                _unread = CellDisplayParts.Text(area, "", 0.8);
                _unread.Foreground = GazeThemes.Theme.CellTitle;
                _unread.VerticalAlignment = VerticalAlignment.Bottom;
                Container.Children.Add(_unread);

                // The new mail count sits in the middle of the cell, like a badge.
                _new = CellDisplayParts.Text(area, "", 0.6);
                _new.Width = double.NaN;
                _new.Foreground = GazeThemes.Theme.CellTypeTextMask;
                _new.Background = GazeThemes.Theme.CellMask;
                _new.HorizontalAlignment = HorizontalAlignment.Center;
                _new.VerticalAlignment = VerticalAlignment.Center;
                _new.Padding = new Thickness(area.W * 0.03, 0, area.W * 0.03, 0);
                Container.Children.Add(_new);
                Refresh();

                // Mails are polled in the background, so the counts are read again every 5 s.
                timer.Interval = new TimeSpan(0, 0, 5);
                timer.Tick += new EventHandler(TimerHandler);
                timer.Start();
            }
            catch (Exception e) { log.Error(e); }
        }

        private void Refresh()
        {
            int unread = Mail.CountUnread();
            int fresh = Mail.NewMailCount();
            _unread.Text = unread.ToString() + " " + Localization.Strings.CellMyEmailsUnreadText;
            if (fresh > 0)
            {
                _new.Text = fresh.ToString() + " " + Localization.Strings.CellMyEmailsNew;
                _new.Visibility = Visibility.Visible;
            }
            else _new.Visibility = Visibility.Hidden;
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
