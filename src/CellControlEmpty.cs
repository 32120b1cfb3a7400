/*
 * Creates a cell that shows nothing in normal use; in edit mode it adds a transparent border
 * outlined in the theme's text-border brush, so the empty slot stays visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace GazeSpeaker
{
    public class CellControlEmpty : CellControl
    {
        private Border _border;
        
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public CellControlEmpty(System.Windows.Controls.Grid g, ScreenArea area, bool editMode)
            : base(g, area)
        {
            if (editMode)
            {
                try
                {
                    _border = CellDisplayParts.Border(area, Brushes.Transparent);
                    // The outline width is 2% of the cell width, e.g. a 150-wide area gives a
                    // 3-unit border.
                    _border.BorderThickness = new Thickness(area.W * 0.02);
                    _border.BorderBrush = GazeThemes.Theme.TextBorder;
                    Container.Children.Add(_border);
                }
                catch (Exception e) { log.Error(e); }
            }
        }
    }
}
