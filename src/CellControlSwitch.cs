/*
 * Builds a switch cell whose icon can be flipped on and off: a transparent border outlined at 2%
 * of the cell width, or a named frame, then an optional icon. ToggleSwitch changes only the icon's
 * visibility, and the frame stays as it is.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GazeSpeaker
{
    public class CellControlSwitch : CellControl
    {
        private Border _border;
        private Image _frame;
        private Image _image;
        
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public CellControlSwitch(System.Windows.Controls.Grid g, ScreenArea area, string image, string path, string frame)
            : base(g, area)
        {
            try
            {
                if (frame == "")
                {
                    _border = CellDisplayParts.Border(area, Brushes.Transparent);
                    _border.BorderBrush = GazeThemes.Theme.TextBorder;
                    _border.BorderThickness = new Thickness(area.W * 0.02);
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
            }
            catch (Exception e) { log.Error(e); }
        }

        /// <summary>
        /// Hidden becomes Visible, and any other state becomes Hidden. Hidden keeps the icon's
        /// layout space, so the cell does not reflow. This needs _image to exist, which happens
        /// only when a non-empty image was given.
        /// </summary>
        public void ToggleSwitch()
        {
            if (_image.Visibility == Visibility.Hidden) _image.Visibility = Visibility.Visible; else _image.Visibility = Visibility.Hidden;
        }
    }
}
