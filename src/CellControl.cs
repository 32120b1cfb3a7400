using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Base of every cell control: owns a WPF grid placed over the cell area of the board, and
    /// gives no-op defaults for the paging, zoom and drag commands the map forwards to all cells.
    /// </summary>
    public class CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The board grid the container was added to.
        /// </summary>
        private System.Windows.Controls.Grid _cellParent;

        /// <summary>
        /// Holds the visuals of the cell; sized and placed over the cell area.
        /// </summary>
        public System.Windows.Controls.Grid Container;

        /// <summary>
        /// Translation applied while the cell is dragged.
        /// </summary>
        private TranslateTransform _cellDrag;

        public CellControl(System.Windows.Controls.Grid g, ScreenArea area)
        {
            _cellParent = g;
            try
            {
                Container = new System.Windows.Controls.Grid();
                Container.Width = area.W;
                Container.Height = area.H;
                Container.Margin = new Thickness(area.X, area.Y, 0, 0);
                Container.HorizontalAlignment = HorizontalAlignment.Left;
                Container.VerticalAlignment = VerticalAlignment.Top;
                g.Children.Add(Container);
            }
            catch (Exception e) { log.Error("cell control", e); }
        }

        /// <summary>
        /// Removes the cell visuals from the board. Overrides release their own resources first.
        /// </summary>
        public virtual void Clear()
        {
            try
            {
                if (_cellParent != null && Container != null) _cellParent.Children.Remove(Container);
            }
            catch (Exception e) { log.Error("clear", e); }
        }

        public virtual void ZoomMore() { }

        public virtual void ZoomLess() { }

        public virtual void First() { }

        public virtual void Previous() { }

        public virtual void Next() { }

        public virtual void Last() { }

        /// <summary>
        /// Brings the cell in front of the others; each drag takes the next z index.
        /// </summary>
        public virtual void InitiateDrag(GridMapCell m, ref int zIndex)
        {
            try
            {
                Panel.SetZIndex(Container, zIndex);
                zIndex++;
                _cellDrag = new TranslateTransform(0, 0);
                Container.RenderTransform = _cellDrag;
            }
            catch (Exception e) { log.Error("initiate drag", e); }
        }

        /// <summary>
        /// Moves the cell by diff, the total offset since the drag began.
        /// </summary>
        public virtual void ContinueDrag(Vector diff)
        {
            try
            {
                _cellDrag.X = diff.X;
                _cellDrag.Y = diff.Y;
            }
            catch (Exception e) { log.Error("continue drag", e); }
        }

        /// <summary>
        /// Puts the cell back at its place.
        /// </summary>
        public virtual void AbandonDrag()
        {
            try
            {
                if (_cellDrag != null)
                {
                    _cellDrag.X = 0;
                    _cellDrag.Y = 0;
                }
            }
            catch (Exception e) { log.Error("abandon drag", e); }
        }
    }
}
