/*
 * Builds a sentence cell from a text-coloured border or named frame, with the sentence text laid
 * over it at the top with padding. Exceptions are logged and swallowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GazeSpeaker
{
    public class CellControlSentence : CellControl
    {
        private Border _border;
        private Image _frame;
        private TextBlock _text;
        
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public CellControlSentence(System.Windows.Controls.Grid g, ScreenArea area, string text, string frame)
            : base(g, area)
        {
            try
            {
                if (frame == "")
                {
                    _border = CellDisplayParts.Border(area, GazeThemes.Theme.CellTypeText);
                    Container.Children.Add(_border);
                }
                else
                {
                    _frame = CellDisplayParts.SpecificFrame(area, frame);
                    Container.Children.Add(_frame);
                }
                // Unlike the other cell types, this text block is added even when the text is
                // empty, so the background band always appears.
                _text = CellDisplayParts.Text(area, text, 0.7);
                _text.Foreground = GazeThemes.Theme.CellTitle;
                _text.Background = GazeThemes.Theme.CellTypeText;
                _text.VerticalAlignment = VerticalAlignment.Top;
                // Padding is 10% of the width on the sides and 10% of the height at the top and
                // bottom, e.g. a 200 by 100 area gives 20 and 10.
                _text.Padding = new Thickness(area.W  * 0.1, area.H  * 0.1, area.W * 0.1, area.H * 0.1);
                Container.Children.Add(_text);
            }
            catch (Exception e) { log.Error(e); }
        }
    }
}
