/*
 * Builds a picture cell from a themed border or named frame, an optional icon, and an optional
 * caption added last so it overlays the picture. Empty strings skip the icon or caption.
 * Exceptions are logged and leave the layers added so far.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace GazeSpeaker
{
    public class CellControlPicture : CellControl
    {
        private Border _border;
        private Image _frame;
        private Image _image;
        private TextBlock _text;
        
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public CellControlPicture(System.Windows.Controls.Grid g, ScreenArea area, string text, string image, string path, string frame)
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
                }
                if (text != "")
                {
                    // The caption uses the 0.7 size factor and is pinned to the bottom with the
                    // text background brush, which forms a band across the lower edge of the
                    // image.
                    _text = CellDisplayParts.Text(area, text, 0.7);
                    _text.VerticalAlignment = VerticalAlignment.Bottom;
                    _text.Background = GazeThemes.Theme.CellTypeText;
                    Container.Children.Add(_text);
                }
            }
            catch (Exception e) { log.Error(e); }
        }
    }
}
