/*
 * Builds an icon cell from up to four layers added to the base Container in drawing order: a
 * themed border or a named frame, an optional icon, an optional translucent folder corner over the
 * icon, and optional caption text on top of its mask. Empty text or image strings skip those
 * layers. Exceptions are logged, and construction stops at the step that failed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GazeSpeaker
{
    public class CellControlIcon : CellControl
    {
        private Border _border;
        private Image _frame;
        private Image _image;
        private Image _corner;
        private TextBlock _text;
        private TextBlock _mask;
        
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public CellControlIcon(System.Windows.Controls.Grid g, ScreenArea area, string text, string image, string path, string frame, bool folder)
            : base(g, area)
        {

            try
            {
                if (frame == "")
                {
                    _border = CellDisplayParts.Border(area, GazeThemes.Theme.CellTypeIcon);
                    Container.Children.Add(_border);
                }
                else
                {
                    _frame = CellDisplayParts.SpecificFrame(area, frame);
                    Container.Children.Add(_frame);
                }
                if (image != "")
                {
                    _image = CellDisplayParts.Icon(area, Utilities.FindImage(path, image));
                    Container.Children.Add(_image);
                    // The folder corner is drawn only when an icon exists, at 70% opacity so the
                    // icon shows through it.
                    if (folder)
                    {
                        _corner = CellDisplayParts.Frame(area, GazeThemes.Theme.ImageCorner);
                        _corner.Opacity = 0.7;
                        Container.Children.Add(_corner);
                    }
                }
                if (text != "")
                {
                    _text = CellDisplayParts.Text(area, text, 1);
                    _text.Foreground = GazeThemes.Theme.CellTypeTextMask;
                    // The mask is built from the finished text block and added before it, so it
                    // sits behind the caption.
                    _mask = CellDisplayParts.TextMask(area, _text);
                    Container.Children.Add(_mask);
                    Container.Children.Add(_text);
                }
            }
            catch (Exception e) { log.Error(e); }
        }
    }
}
