/*
 * Builds a static calendar page once, at construction: a background, then three text blocks in the
 * same container, separated only by their top, centre and bottom alignment. Nothing here refreshes
 * the texts afterwards, so the page keeps the day it was built on.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Calendar page for today: day name at the top, day number in the middle, month and year at
    /// the bottom, over the calendar colour or a specific frame.
    /// </summary>
    public class CellControlCalendar : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Border _border;
        private Image _frame;
        private TextBlock _dayName;
        private TextBlock _day;
        private TextBlock _year;

        public CellControlCalendar(System.Windows.Controls.Grid g, ScreenArea area, string frame)
            : base(g, area)
        {
            try
            {
                // A null or empty frame selects the themed border in the calendar colour; any
                // other value is loaded as a specific frame image.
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

                // An unknown language name makes the CultureInfo constructor throw, and the catch
                // below then leaves only the background shown.
                CultureInfo culture = new CultureInfo(GazeSettings.Global.DefaultLanguage);
                // The time is read once, so that all three lines describe the same day even when
                // built around midnight.
                DateTime now = DateTime.Now;

                _dayName = CellDisplayParts.Text(area, culture.DateTimeFormat.GetDayName(now.DayOfWeek), 0.8);
                _dayName.Foreground = GazeThemes.Theme.CellTypeCalendarText;
                _dayName.VerticalAlignment = VerticalAlignment.Top;
                Container.Children.Add(_dayName);

                // The factor of 2.5, against 0.8 for the other two lines, makes the day number the
                // dominant text.
                _day = CellDisplayParts.Text(area, now.Day.ToString(culture), 2.5);
                _day.Foreground = GazeThemes.Theme.CellTypeCalendarText;
                _day.VerticalAlignment = VerticalAlignment.Center;
                Container.Children.Add(_day);

                _year = CellDisplayParts.Text(area, culture.DateTimeFormat.GetMonthName(now.Month) + " " + now.Year.ToString(culture), 0.8);
                _year.Foreground = GazeThemes.Theme.CellTypeCalendarYear;
                _year.VerticalAlignment = VerticalAlignment.Bottom;
                Container.Children.Add(_year);
            }
            catch (Exception e) { log.Error(e); }
        }
    }
}
