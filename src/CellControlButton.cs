/*
 * Builds a button cell by stacking elements into the base Container: a themed border when no frame
 * name is given, otherwise the named frame image, then an optional icon found from path and image.
 * Any exception during construction is logged and swallowed, which leaves whatever layers were
 * already added.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GazeSpeaker
{
    public class CellControlButton : CellControl
    {
        private Border _border;
        private Image _frame;
        private Image _image;
        
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public CellControlButton(System.Windows.Controls.Grid g, ScreenArea area, string image, string path, string frame)
            : base(g, area)
        {
            try
            {
                // Only the exact empty string selects the themed border; any other frame value is
                // passed on to SpecificFrame.
                if (frame == "")
                {
                    _border = CellDisplayParts.Border(area, GazeThemes.Theme.TextBorder);
                    Container.Children.Add(_border); 
                }
                else
                {
                    _frame = CellDisplayParts.SpecificFrame(area, frame);
                    Container.Children.Add(_frame);
                }
                if (image != "") { 
                    _image = CellDisplayParts.Icon(area, Utilities.FindImage(path, image));
                    Container.Children.Add(_image);
                }
            }
            catch (Exception e) { log.Error(e); }
        }
    }
}
