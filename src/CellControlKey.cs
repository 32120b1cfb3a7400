using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Letter key: the label drawn large over the key image, with its keyboard shortcut in the
    /// corner. The letter is added to the writer pattern when the key is selected. Standard keys,
    /// tips and the pattern show their text the same way over their own image.
    /// </summary>
    public class CellControlKey : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Border _border;
        private Image _frame;
        private TextBlock _text;
        private TextBlock _shortcut;

        public CellControlKey(System.Windows.Controls.Grid g, ScreenArea area, string text, string shortcut)
            : this(g, area, text, shortcut, GazeThemes.Theme.ImageKey, 2.5)
        {
        }

        protected CellControlKey(System.Windows.Controls.Grid g, ScreenArea area, string text, string shortcut, BitmapImage image, double size)
            : base(g, area)
        {
            try
            {
                _border = CellDisplayParts.Border(area, GazeThemes.Theme.CellTypeKey);
                Container.Children.Add(_border);
                _frame = CellDisplayParts.Frame(area, image);
                Container.Children.Add(_frame);

                // Key labels follow the keys size setting instead of the text one: the factor is
                // divided by TextRatio because CellDisplayParts.Text multiplies by it.
                double ratio = GazeSettings.Global.KeysRatio / GazeSettings.Global.TextRatio;
                _text = CellDisplayParts.Text(area, text, size * ratio);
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
