/*
 * Draws a gaze pointer on a grid as an inner filled circle, an outer ring and an arc path. It
 * animates selection progress with the effect chosen in GazeSettings.Global.ActivationEffect: a
 * shrinking pointer, a fading inner circle, or a clockwise arc that grows to a full circle. Define
 * must be called once to add the shapes to the grid and wire the arc into the path. SetPosition
 * moves all three shapes, and Draw takes a progress value; values at or below zero restore the
 * idle look through Reset. Each positive Draw re-reads sizes, colours and opacity from settings
 * through SetPointer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace GazeSpeaker
{
    public class GazeCursor
    {
        private Path _path = new Path();
        private PathGeometry _geo = new PathGeometry();
        private PathFigure _pathFigure = new PathFigure();
        private ArcSegment _arcSegment = new ArcSegment();
        private PathFigureCollection _figures = new PathFigureCollection();
        private PathSegmentCollection _segments = new PathSegmentCollection();
        private Ellipse _inner = new Ellipse();
        private Ellipse _outer = new Ellipse();

        /// <summary>
        /// _radius is the diameter of the inner circle and half the diameter of the outer ring;
        /// _arcRadius and _strokeThickness size the progress arc.
        /// </summary>
        private Point2D _position = new Point2D();
        private double _radius = 0;
        private double _arcRadius = 0;
        private double _strokeThickness = 0;
        /// <summary>
        /// _reset is true while the cursor shows its idle look. Draw clears it and Reset sets it
        /// back, so the idle look is restored once per activation.
        /// </summary>
        private bool _reset = true;
        private const int RADIUS = 50;

        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private enum Color
        {
            Green,
            Red,
            Yellow,
            Orange,
            Blue,
            White,
            Black
        }

        public void Define(System.Windows.Controls.Grid gd)
        {
            try
            {
                _inner.HorizontalAlignment = HorizontalAlignment.Left;
                _inner.VerticalAlignment = VerticalAlignment.Top;
                // The children are added inner, outer, then path, so the progress arc is drawn
                // above both circles.
                gd.Children.Add(_inner);
                _outer.HorizontalAlignment = HorizontalAlignment.Left;
                _outer.VerticalAlignment = VerticalAlignment.Top;
                _outer.Fill = Brushes.Transparent;
                _outer.StrokeThickness = 2;
                gd.Children.Add(_outer);
                _path.HorizontalAlignment = HorizontalAlignment.Left;
                _path.VerticalAlignment = VerticalAlignment.Top;
                _path.Data = _geo;
                // The path, geometry, figure and segment are linked once here; Draw later updates
                // only the start point and the arc segment.
                _geo.Figures = _figures;
                _figures.Add(_pathFigure);
                _pathFigure.Segments = _segments;
                _arcSegment.SweepDirection = SweepDirection.Clockwise;
                _segments.Add(_arcSegment);
                gd.Children.Add(_path);
                _inner.Visibility = System.Windows.Visibility.Visible;
                _outer.Visibility = System.Windows.Visibility.Visible;
                _path.Visibility = System.Windows.Visibility.Visible;
                SetPointer();
            }
            catch (Exception e) { log.Error("define", e); }
        }

        public void Visibility(bool visible)
        {
            if (visible)
            {
                _outer.Visibility = System.Windows.Visibility.Visible;
                _inner.Visibility = System.Windows.Visibility.Visible;
                _path.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                _outer.Visibility = System.Windows.Visibility.Hidden;
                _inner.Visibility = System.Windows.Visibility.Hidden;
                _path.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        public void SetPosition(Point2D M)
        {
            try
            {
                _position = M.Copy();
                SetPosition();
            }
            catch (Exception e) { log.Error("set position M", e); }
        }

        private void SetPosition()
        {
            try
            {
                // The margins depend on the current widths, so this must run again after any size
                // change, as Draw and Reset do.
                _inner.Margin = ScreenPositionning.PositionObject(_position.X, _position.Y, _inner.Width);
                _outer.Margin = ScreenPositionning.PositionObject(_position.X, _position.Y, _outer.Width);
                // Shifted by half the stroke so the arc centre, at _arcRadius + stroke/2 = _radius
                // inside the path, lines up with the centre of the outer ring.
                _path.Margin = ScreenPositionning.PositionObject(_position.X + _strokeThickness / 2, _position.Y + _strokeThickness / 2, _path.Width);
            }
            catch (Exception e) { log.Error("set position", e); }
        }

        public void SetPointer()
        {
            try
            {
                // With a PointerSizeRatio of 1 the radius is 50, so the inner circle is 50 wide
                // and the outer ring and path box are 100 wide.
                _radius = GazeSettings.Global.PointerSizeRatio * RADIUS;
                // The colour settings are integers cast to the private enum.
                Color pointerColor = (Color)GazeSettings.Global.ColorPointer;
                Color progressColor = (Color)GazeSettings.Global.ColorProgress;
                _inner.Width = _radius;
                _inner.Height = _radius;
                _inner.Opacity = GazeSettings.Global.PointerOpacity;
                _inner.Fill = ColorConverter(pointerColor);
                _outer.Width = _radius * 2;
                _outer.Height = _radius * 2;
                _outer.Opacity = GazeSettings.Global.PointerOpacity;
                _outer.Stroke = ColorConverter(pointerColor);
                // For the non-arc effects the arc radius equals _radius, and _strokeThickness
                // keeps its previous value.
                _arcRadius = _radius;
                if (GazeSettings.Global.ActivationEffect == (int)ActivationEffect.CursorGauge)//Progress effect
                {
                    // For the gauge effect the stroke is half the radius and the arc runs through
                    // the middle of the stroke, e.g. a radius of 50 gives a stroke of 25 and an
                    // arc radius of 37.5.
                    _strokeThickness = _radius*0.5;
                    _arcRadius = Math.Max(1, _radius - _strokeThickness/2);
                }
                else if (GazeSettings.Global.ActivationEffect == (int)ActivationEffect.CursorClock)//Progress BIS
                {
                    // For the clock effect the stroke equals the radius, e.g. 50 gives an arc
                    // radius of 25, so the stroke spans from the centre to the outer edge.
                    _strokeThickness = _radius;
                    _arcRadius = Math.Max(1, _radius - _strokeThickness / 2);
                }
                _path.Width = _radius * 2;
                _path.Height = _radius * 2;
                _path.Stroke = ColorConverter(progressColor);
                _path.StrokeThickness = _strokeThickness;
                _path.Opacity = GazeSettings.Global.PointerOpacity;
            }
            catch (Exception e) { log.Error("set pointer", e); }
        }

        private void Reset()
        {
            try
            {
                // Returns at once when the cursor is already idle, so repeated zero-progress calls
                // do nothing.
                if (_reset) return;
                // Values below 2 are handled as the size and fade effects; for values of 2 and
                // above the arc is simply hidden.
                if (GazeSettings.Global.ActivationEffect < 2)
                {

                    if (GazeSettings.Global.ActivationEffect == (int)ActivationEffect.CursorSize)//Grow/Shrink effect
                    {
                        // Reapplies the sizes from the current _radius and recentres the shapes,
                        // because their positions are computed from their widths.
                        _inner.Width = _radius;
                        _inner.Height = _radius;
                        _outer.Width = _radius * 2;
                        _outer.Height = _radius * 2;
                        SetPosition();
                    }
                    else if (GazeSettings.Global.ActivationEffect == (int)ActivationEffect.CursorOpacity)//Fade out effect
                    {
                        _inner.Opacity = GazeSettings.Global.PointerOpacity;
                    }
                }
                else
                {
                    _path.Visibility = System.Windows.Visibility.Hidden;
                }
                _reset = true;
            }
            catch (Exception e) { log.Error("reset", e); }
        }

        public void Draw(double Progress)
        {
            try
            {
                // Zero or negative progress means no activation is under way, so the idle look is
                // restored.
                if (Progress <= 0)
                {
                    Reset();
                    return;
                }
                _reset = false;
                // SetPointer resets _radius and all sizes from settings on each call, so the size
                // effect below always shrinks from full size and not from the last frame.
                SetPointer();
                if (GazeSettings.Global.ActivationEffect >= 2)
                {
                    _path.Visibility = System.Windows.Visibility.Visible;
                    // Progress maps linearly to degrees and is capped at a full turn, e.g. 0.25
                    // gives 90 and 1.5 gives 360. Past 180 degrees the large-arc flag is needed.
                    double angle = Math.Min((Progress) * 360, 360);
                    bool large = angle > 180.0;
                    var outputSize = new Size(_arcRadius, _arcRadius);
                    // The arc starts at the top centre of the 2*_arcRadius box.
                    Point startPoint = new Point(_arcRadius, 0);
                    // With an arc radius of 40, 90° gives (40, 0) around the centre, and 270°
                    // gives (-40, 0), which becomes the left middle (0, 40).
                    Point endPoint = ComputeCartesianCoordinate(angle, _arcRadius);
                    // Moved from circle-centred to box coordinates: at 90° the end is (2*_arcRadius,
                    // _arcRadius), the right middle.
                    endPoint.X += _arcRadius;
                    endPoint.Y += _arcRadius;
                    _pathFigure.StartPoint = startPoint;
                    // At 360° the end point equals the start point (r, 0). An ArcSegment whose
                    // endpoints coincide draws nothing, so X is nudged by 0.01 to keep an almost
                    // full circle.
                    if (Math.Round(endPoint.X - startPoint.X) == 0 && Math.Round(endPoint.Y - startPoint.Y) == 0) endPoint.X = endPoint.X - 0.01; //To avoid 360° bug
                    _arcSegment.Point = endPoint;
                    _arcSegment.Size = outputSize;
                    _arcSegment.IsLargeArc = large;
                }
                else if (GazeSettings.Global.ActivationEffect == (int)ActivationEffect.CursorSize)//Grow/Shrink effect
                {
                    // The pointer shrinks linearly with progress but never below 5, e.g. a ratio
                    // of 1 gives 20 at progress 0.6, and 5 instead of 2.5 at progress 0.95.
                    _radius = Math.Max(5, GazeSettings.Global.PointerSizeRatio * RADIUS * (1 - Progress));
                    _inner.Width = _radius;
                    _inner.Height = _radius;
                    _outer.Width = _radius * 2;
                    _outer.Height = _radius * 2;
                    _path.Visibility = System.Windows.Visibility.Hidden;
                    SetPosition();
                }
                else if (GazeSettings.Global.ActivationEffect == (int)ActivationEffect.CursorOpacity)//Fade out effect
                {
                    // The inner circle fades from the configured opacity to zero, e.g. 0.8 at
                    // progress 0.5 gives 0.4; progress above 1 clamps to 0.
                    _inner.Opacity = GazeSettings.Global.PointerOpacity * Math.Max(0, (1 - Progress));
                    _path.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception e) { log.Error("draw", e); }
        }
        /// <summary>
        /// Compute cartesian Coordinate (angle -> (x,y))
        /// </summary>
        /// <param name="angle">angle in degree</param>
        /// <param name="radius">Circle radius</param>
        /// <returns></returns>
        private Point ComputeCartesianCoordinate(double angle, double radius)
        {
            // Subtracting 90 puts 0° at the top, and because screen y points down, growing angles
            // turn clockwise to match the arc's SweepDirection. For example, 0° gives (0, -r).
            double angleRad = (Math.PI / 180.0) * (angle - 90);
            double x = radius * Math.Cos(angleRad);
            double y = radius * Math.Sin(angleRad);

            return new Point(x, y);
        }

        /// <summary>
        /// Green and any value without a listed case both fall to the default green brush.
        /// </summary>
        private Brush ColorConverter(Color c)
        {
            switch (c)
            {
                case Color.Blue:
                    return Brushes.Blue;
                case Color.Red:
                    return Brushes.Red;
                case Color.Orange:
                    return Brushes.Orange;
                case Color.Yellow:
                    return Brushes.Yellow;
                case Color.White:
                    return Brushes.White;
                case Color.Black:
                    return Brushes.Black;
                default:
                    return Brushes.Green;
            }
        }
    }
}
