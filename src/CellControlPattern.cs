using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Shows the letters of the word being typed and stores them as the cell text, so selecting
    /// the cell writes them as a word.
    /// </summary>
    public class CellControlPattern : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Border _border;
        private Image _frame;
        private TextBlock _text;
        private TextBlock _shortcut;

        public CellControlPattern(System.Windows.Controls.Grid g, ScreenArea area, ref string text, string shortcut)
            : base(g, area)
        {
            try
            {
                // The cell text is the letters typed so far, read back when the cell is selected.
                text = GridWriter.GetPattern();

                _border = CellDisplayParts.Border(area, GazeThemes.Theme.CellTypeKey);
                Container.Children.Add(_border);
                _frame = CellDisplayParts.Frame(area, GazeThemes.Theme.ImageKeyPattern);
                Container.Children.Add(_frame);

                double ratio = GazeSettings.Global.TextRatio > 0 ? GazeSettings.Global.KeysRatio / GazeSettings.Global.TextRatio : 1;
                _text = CellDisplayParts.Text(area, text, 1.2 * ratio);
                _text.Foreground = GazeThemes.Theme.KeyForeground;
                _text.VerticalAlignment = VerticalAlignment.Center;
                Container.Children.Add(_text);

                if (!string.IsNullOrEmpty(shortcut))
                {
                    _shortcut = CellDisplayParts.Text(area, shortcut, 0.5);
                    _shortcut.Width = double.NaN;
                    _shortcut.Foreground = GazeThemes.Theme.KeyForeground;
                    _shortcut.VerticalAlignment = VerticalAlignment.Top;
                    _shortcut.HorizontalAlignment = HorizontalAlignment.Right;
                    _shortcut.Margin = new Thickness(0, 0, area.W * 0.05, 0);
                    _shortcut.Background = Brushes.Transparent;
                    Container.Children.Add(_shortcut);
                }
            }
            catch (Exception e) { log.Error(e); }
        }
    }
}
