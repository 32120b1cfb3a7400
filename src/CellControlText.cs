/*
 * Builds a text cell. It draws a background, either a themed border when frame is empty or the
 * named frame image otherwise. It then adds the text on top, centered vertically and in the cell
 * title color. Errors while building are logged, and whatever was already added stays in the
 * container.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GazeSpeaker {
    public class CellControlText : CellControl {

        /* Log */
        private readonly log4net.ILog log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private Border _border;
        private Image _frame;
        private TextBlock _text;

        public CellControlText(System.Windows.Controls.Grid g, ScreenArea area, string text, string frame)
            : base(g, area) {
            try {
                if (frame == "") {
                    _border = CellDisplayParts.Border(area, GazeThemes.Theme.CellTypeText);
                    this.Container.Children.Add(_border);
                }
                else {
                    _frame = CellDisplayParts.SpecificFrame(area, frame);
                    this.Container.Children.Add(_frame);
                }

                // The text is added after the background, so it is drawn above it in the
                // container.
                _text = CellDisplayParts.Text(area, text, 1);
                _text.Foreground = GazeThemes.Theme.CellTitle;
                _text.VerticalAlignment = VerticalAlignment.Center;
                this.Container.Children.Add(_text);

            } catch (Exception e) {
                log.Error(e);
            }
        }
    }
}
