using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Standard key (space, punctuation, new line...): the label over the key image, with its
    /// keyboard shortcut in the corner. Its text goes to the writer as it is.
    /// </summary>
    public class CellControlStandardKey : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Border _border;
        private Image _frame;
        private TextBlock _text;
        private TextBlock _shortcut;

        public CellControlStandardKey(System.Windows.Controls.Grid g, ScreenArea area, string text, string shortcut)
            : base(g, area)
        {
            try
            {
                _border = CellDisplayParts.Border(area, GazeThemes.Theme.CellTypeKey);
                Container.Children.Add(_border);
                _frame = CellDisplayParts.Frame(area, GazeThemes.Theme.ImageKey);
                Container.Children.Add(_frame);

                // Key labels follow the keys size setting instead of the text one: the factor is
                // divided by TextRatio because CellDisplayParts.Text multiplies by it.
                double ratio = GazeSettings.Global.TextRatio > 0 ? GazeSettings.Global.KeysRatio / GazeSettings.Global.TextRatio : 1;
                _text = CellDisplayParts.Text(area, text, 1.5 * ratio);
                _text.Foreground = GazeThemes.Theme.KeyForeground;
                _text.VerticalAlignment = VerticalAlignment.Center;
                Container.Children.Add(_text);

                // The keyboard shortcut, when set, is shown small in the upper right corner.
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
