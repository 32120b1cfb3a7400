/*
 * Implements a gaze-typing wheel: six clusters of characters sit on spokes around the cell center,
 * and the user picks a cluster and then a character by following expanding rings with the eyes. A
 * 10 ms DispatcherTimer calls TrackerSmoov, which runs a state machine held in _phase. In phase 0
 * it waits for the gaze to leave the center; in phase 1 it grows the spokes and locks the cluster
 * closest to the gaze direction; in phase 2 it grows that cluster's characters around it and locks
 * the closest one. Negative values shrink the spokes back before InitPhase returns to idle. Each
 * selection phase lasts 2 s from _phaseStart, and picked characters are appended to _typing and
 * shown under the start label.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Windows.Threading;

namespace GazeSpeaker {
    public class CellControlSmoov : CellControl {

        #region smoov cluster

        /// <summary>
        /// One spoke of the wheel, holding the characters that are laid out around its own center
        /// during character selection.
        /// </summary>
        public class SmoovCluster {
            double _angle;
            List<SmoovClusterElement> _elements;

            public SmoovCluster(System.Windows.Controls.Grid g, ScreenArea area, int order, string[] values) {
                int count = 1;
                _elements = new List<SmoovClusterElement>();
                foreach (string s in values) {
                    _elements.Add(new SmoovClusterElement(g, area, count, s));
                    count++;
                }
                // Order 1 to 6 gives 0, π/3, … 5π/3: one spoke every 60°, starting straight up.
                _angle = Math.PI * (order - 1) / 3;
            }

            public void Draw(Point2D center, double radius, double radiusElements, double Opacity) {
                Point2D pos = Center(center, radius);
                foreach (SmoovClusterElement e in _elements) e.Draw(pos, radiusElements, Opacity);
            }

            public List<SmoovClusterElement> Elements() {
                return _elements;
            }

            /// <summary>
            /// X uses the sine and Y the minus cosine, so angle 0 points up and angles grow
            /// clockwise on screen, matching Angle(). Example: center (400, 300), radius 150 and
            /// angle π/3 give X = (int)529.9 = 529 and Y = 225.
            /// </summary>
            public Point2D Center(Point2D center, double radius) {
                Point2D p = new Point2D();
                p.X = (int)(center.X + radius * Math.Sin(_angle));
                p.Y = (int)(center.Y - radius * Math.Cos(_angle));
                return p;
            }

            public double Angle() {
                return _angle;
            }
        }

        public class SmoovClusterElement {
            double _angle;
            string _value;
            TextBlock _tb;

            public SmoovClusterElement(System.Windows.Controls.Grid g, ScreenArea area, int order, string value) {
                _value = value;
                _tb = new TextBlock() {
                    Text = value,
                    Foreground = GazeThemes.Theme.CellTitle,
                    FontWeight = GazeThemes.Theme.CellFontWeight,
                    FontFamily = GazeThemes.Theme.FontFamily,
                    Background = Brushes.Transparent,
                    FontSize = area.H * 0.05
                };
                // The TextBlock goes into the grid passed in; Draw only moves it with a
                // TranslateTransform and changes its opacity.
                g.Children.Add(_tb);
                // Characters are offset by 30° from the spokes (π/6, π/2, … 11π/6 for orders 1 to
                // 6), so they sit between spoke directions around the cluster center.
                _angle = Math.PI / 6 + Math.PI * (order - 1) / 3;
            }

            public void Draw(Point2D center, double radius, double opacity) {
                _tb.Opacity = opacity;
                _tb.RenderTransform = new TranslateTransform() {
                    X = center.X + radius * Math.Sin(_angle),
                    Y = center.Y - radius * Math.Cos(_angle)
                };
            }

            public double Angle() {
                return _angle;
            }

            public string Value() {
                return _value;
            }
        }

        #endregion smoov cluster

        /// <summary>
        /// All radii below are fractions of half the cell height. With H = 600 (half 300): active
        /// and init 60, abort 30; spokes grow from start 150 to end 210 with cluster detection from
        /// 165; characters grow from 30 toward 90, with start 36 and detection 60.
        /// </summary>
        double _radiusActive;
        double _radiusInit;
        double _radiusAbort;
        double _radiusStart;
        double _radiusDetect;
        double _radiusEnd;
        double _radiusElements;
        double _radiusElementsStart;
        double _radiusElementsDetect;
        double _radiusElementsEnd;
        int _dist1;
        /// <summary>
        /// Gaze point taken when phase 1 begins; in phase 2 it is replaced by the point where the
        /// character movement starts, and phase 2 directions are measured from it.
        /// </summary>
        Point2D _start;
        Point2D _center;
        DispatcherTimer _timer;

        ScreenArea _area;

        List<SmoovCluster> _clusters;

        /// <summary>
        /// Set when the gaze enters the center disc; until then TrackerSmoov only watches for that.
        /// </summary>
        bool _isActive;
        bool _startDetected;

        /// <summary>
        /// 0 means armed, 1 cluster selection and 2 character selection; the negation of 1 or 2
        /// means rewinding after an abort or a pick.
        /// </summary>
        int _phase;
        SmoovCluster _phaseCluster;
        SmoovClusterElement _phaseElement;
        DateTime _phaseStart;
        /// <summary>
        /// Fraction of the 2 s phase that has elapsed; during the rewind it counts down by 0.05 per
        /// tick instead.
        /// </summary>
        double _phaseRatio;
        /// <summary>
        /// Opacity of the clusters or characters that were not selected, lowered by 0.02 per tick
        /// down to about 0.1.
        /// </summary>
        double _phaseOpacity;

        TextBlock _tbStart;
        TextBlock _tbTyping;
        string _typing;

        Canvas _canvas;
        System.Windows.Controls.Grid _grid;

        // debug
        List<Point2D> _path;
        /// <summary>
        /// When true, every gaze point handled is recorded in _path and drawn as small dots on
        /// _canvas at the next InitPhase.
        /// </summary>
        bool debugPath = false;

        public CellControlSmoov(System.Windows.Controls.Grid g, ScreenArea area)
            : base(g, area) {
            _area = area;

            // Center in screen coordinates, the same space as the gaze points it is compared with.
            _center = new Point2D(area.X + area.W / 2, area.Y + area.H / 2);
            _radiusActive = _area.H / 2 * 0.2;
            _radiusAbort = _area.H / 2 * 0.1;
            _radiusInit = _area.H / 2 * 0.2;
            _radiusStart = _area.H / 2 * 0.5;
            _radiusDetect = _area.H / 2 * 0.55;
            _radiusEnd = _area.H / 2 * 0.7;
            _radiusElements = _area.H / 2 * 0.1;
            _radiusElementsStart = _area.H / 2 * 0.12;
            _radiusElementsDetect = _area.H / 2 * 0.2;
            _radiusElementsEnd = _area.H / 2 * 0.3;

            _dist1 = (int)(_area.H / 2 * 0.1);

            _typing = "";

            _isActive = false;

            _path = new List<Point2D>();

            // center text
            _tbStart = new TextBlock() {
                Text = "Start",
                Foreground = GazeThemes.Theme.CellTitle,
                FontWeight = GazeThemes.Theme.CellFontWeight,
                FontFamily = GazeThemes.Theme.FontFamily,
                Background = Brushes.Transparent,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = area.H * 0.05
            };
            _tbStart.RenderTransform = new TranslateTransform() {
                X = 0,
                Y = area.H * 0.02
            };
            this.Container.Children.Add(_tbStart);

            _tbTyping = new TextBlock() {
                Text = "[ " + _typing + " ]",
                Foreground = GazeThemes.Theme.CellTitle,
                FontWeight = GazeThemes.Theme.CellFontWeight,
                FontFamily = GazeThemes.Theme.FontFamily,
                Background = Brushes.Transparent,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = area.H * 0.03
            };
            _tbTyping.RenderTransform = new TranslateTransform() {
                X = 0,
                Y = area.H * 0.07
            };
            this.Container.Children.Add(_tbTyping);

            _canvas = new Canvas();
            this.Container.Children.Add(_canvas);

            // clusters
            _phase = 0;
            _phaseRatio = 0;

            // A cluster's order fixes its spoke direction, and a string's position in its array
            // fixes that character's direction around the cluster center.
            _clusters = new List<SmoovCluster>() {
                new SmoovCluster(this.Container, area, 1, new string[] { "J", "K", "L", "G", "H", "I" }),
                new SmoovCluster(this.Container, area, 2,new string[] { "O", "P", "Q", "R", "M", "N" }),
                new SmoovCluster(this.Container, area, 3,new string[] { "T", "U", "V", "W", "X", "S" }),
                new SmoovCluster(this.Container, area, 4,new string[] { "", ">", "", "", "<", "" }),
                new SmoovCluster(this.Container, area, 5,new string[] { ".", "Y", "Z", "?", "!", "'" }),
                new SmoovCluster(this.Container, area, 6,new string[] { "E", "F", "A", "B", "C", "D" })
            };

            // With _phase at 0 this calls InitPhase, which draws the spokes at the start radius.
            ResetPhase();

            _timer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 10) };
            _timer.Tick += TrackerSmoov;
            // The timer starts at once, so the wheel responds to gaze as soon as the cell is
            // built; Clear stops it.
            _timer.Start();
        }

        public override void Clear() {
            // The 10 ms gaze poll is stopped before the base clear.
            _timer.Stop();
            base.Clear();
        }

        private void TrackerSmoov(object sender, EventArgs args) {
            GazeContext.stopTracking = true;

            // When tracking is off, only a positive phase is reset, because ResetPhase on a
            // negative phase would negate it back to positive.
            if (!GazeTracker.GazeTrackingActivated()) {
                if (_phase > 0) ResetPhase();
                return;
            }

            Point2D p = GazeTracker.GetGazePointCorrected();
            // Gaze outside the cell is ignored without changing state, while the phase clock keeps
            // running from _phaseStart.
            if (p.X < _area.X || p.X > _area.X + _area.W) return;
            if (p.Y < _area.Y || p.Y > _area.Y + _area.H) return;

            // Distance is truncated to whole pixels.
            int dist = Distance(_center, p);

            if (!_isActive) {
                if (dist < this._radiusActive) {
                    _tbStart.Opacity = 1;
                    _tbTyping.Opacity = 1;
                    _isActive = true;
                    _canvas.Children.Clear();
                }
            }
            else {
                if (_phase == 0) {
                    // Phase 1 begins only once the gaze leaves the init circle; this tick records
                    // _start, hides the labels and returns.
                    if (dist > this._radiusInit) {
                        _phase = 1;
                        _phaseOpacity = 1;
                        _phaseStart = DateTime.Now;
                        _start = p;
                        _tbStart.Opacity = 0;
                        _tbTyping.Opacity = 0;
                        return;
                    }
                }

                // The ratio comes from wall-clock time, so 2000 ms gives 1 however regularly the
                // timer ticks.
                if (_phase > 0)
                    _phaseRatio = (DateTime.Now - _phaseStart).TotalMilliseconds / 2000;

                if (debugPath) _path.Add(p);

                // select cluster
                if (_phase == 1) {
                    double angleG = Angle(_center, p);
                    // The spoke radius grows linearly. With H = 600, ratio 0.25 gives 150 + 0.25 ×
                    // 60 = 165 = _radiusDetect, so a cluster can be locked from about 500 ms into
                    // the phase.
                    double radius = _radiusStart + _phaseRatio * (_radiusEnd - _radiusStart);

                    // Looking back to within _radiusAbort of the center cancels the selection and
                    // starts the rewind.
                    if (dist < _radiusAbort) {
                        ResetPhase();
                        return;
                    }

                    if (_phaseCluster == null) {
                        // detect cluster
                        if (radius < _radiusDetect) {
                            // display only spokes
                            foreach (SmoovCluster c in _clusters) c.Draw(_center, radius, _radiusElements, 1);
                            return;
                        }

                        // find closest cluster
                        double minDelta = 1000;
                        // minDelta starts above the largest DeltaAngle (π), so a cluster is always
                        // chosen. On a tie the earlier one wins.
                        foreach (SmoovCluster c in _clusters) {
                            double d = DeltaAngle(angleG, c.Angle());
                            if (d < minDelta) {
                                minDelta = d;
                                _phaseCluster = c;
                            }
                        }
                    }

                    // find dismissal
                    if (DeltaAngle(angleG, _phaseCluster.Angle()) > Math.PI / 9) {
                        ResetPhase();
                        return;
                    }

                    // hide clusters
                    if (_phaseOpacity > 0.1) _phaseOpacity -= 0.02;
                    foreach (SmoovCluster c in _clusters) {
                        if (c == _phaseCluster) c.Draw(_center, radius, _radiusElements, 1);
                        else c.Draw(_center, radius, _radiusElements, _phaseOpacity);
                    }

                    // After the full 2 s, selection moves to characters; _phaseStart restarts the
                    // clock, and _phaseOpacity keeps its faded value.
                    if (_phaseRatio >= 1) {
                        _phase = 2;
                        _startDetected = false;
                        _phaseStart = DateTime.Now;
                        Console.Beep(200, 5);
                        return;
                    }
                }

                // select element
                if (_phase == 2) {
                    // Directions are now measured from _start, where the character movement began,
                    // not from the wheel center.
                    double angleG = Angle(_start, p);
                    // With H = 600 the radius is 30 + 60 × ratio: ratio 0.1 reaches
                    // _radiusElementsStart 36 (about 200 ms) and ratio 0.5 reaches
                    // _radiusElementsDetect 60 (about 1 s).
                    double radius = _radiusElements + _phaseRatio * (_radiusElementsEnd - _radiusElements);

                    // Characters are drawn around the point at _radiusEnd along the chosen spoke,
                    // where the cluster sat at the end of phase 1.
                    Point2D clusterCenter = _phaseCluster.Center(_center, _radiusEnd);
                    List<SmoovClusterElement> list = _phaseCluster.Elements();

                    if (_phaseElement == null) {
                        // detect element
                        foreach (SmoovClusterElement e in list) e.Draw(clusterCenter, radius, 1);

                        if (radius < _radiusElementsStart) return;
                        // Between the start and detect radii, the first gaze point seen becomes
                        // the movement origin _start, once per phase 2.
                        if (radius < _radiusElementsDetect) {
                            // detect start of mouvement
                            if (!_startDetected) {
                                _start = p;
                                _startDetected = true;
                            }
                            return;
                        }

                        // find closest element
                        double minDelta = 1000;
                        // Same closest-angle search as for clusters: minDelta starts above π, so
                        // some character is always chosen.
                        foreach (SmoovClusterElement e in list) {
                            double d = DeltaAngle(angleG, e.Angle());
                            if (d < minDelta) {
                                minDelta = d;
                                _phaseElement = e;
                            }
                        }
                    }

                    // hide elements
                    if (_phaseOpacity > 0.1) _phaseOpacity -= 0.02;
                    foreach (SmoovClusterElement e in list) {
                        if (e == _phaseElement) e.Draw(clusterCenter, radius, 1);
                        else e.Draw(clusterCenter, radius, _phaseOpacity);
                    }

                    // At the end the character is appended and shown; ResetPhase then negates
                    // _phase to −2, so the rewind runs before the wheel idles again.
                    if (_phaseRatio >= 1) {
                        _phase = 2;

                        _typing += _phaseElement.Value();
                        _tbTyping.Text = "[ " + _typing + " ]";

                        Console.Beep(200, 5);

                        ResetPhase();
                    }
                }

                // rewind
                if (_phase < 0) {
                    // The rewind shrinks the spokes by 0.05 of the ratio per tick from wherever it
                    // stood; from 1 this takes 20 ticks, about 200 ms at the nominal interval.
                    _phaseRatio -= 0.05;
                    if (_phaseRatio <= 0) {
                        // reset radius
                        InitPhase();
                    }
                    else {
                        // scroll spokes
                        double radius = _radiusStart + _phaseRatio * (_radiusEnd - _radiusStart);
                        Console.WriteLine("reverse ratio: {0}, radius: {1}", _phaseRatio, radius);
                        foreach (SmoovCluster c in _clusters) c.Draw(_center, radius, _radiusElements, 0.3);
                    }
                }
            }
        }

        #region phases

        /// <summary>
        /// Returns to idle by clearing the chosen cluster, the chosen character and _isActive, so
        /// the gaze must come back to the center disc before another selection; spokes are redrawn
        /// at the start radius.
        /// </summary>
        private void InitPhase() {
            _phase = 0;
            _tbStart.Opacity = 0.7;
            _tbTyping.Opacity = 0.7;
            _phaseRatio = 0;
            _phaseCluster = null;
            _phaseElement = null;
            _isActive = false;

            foreach (SmoovCluster c in _clusters) c.Draw(_center, _radiusStart, _radiusElements, 0.7);

            if (debugPath) {
                _canvas.Children.Clear();
                foreach (Point2D p in _path) {
                    Ellipse e = new Ellipse() {
                        Width = 2,
                        Height = 2,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Stroke = Brushes.White,
                        StrokeThickness = 2
                    };
                    e.RenderTransform = new TranslateTransform() {
                        X = p.X,
                        Y = p.Y
                    };
                    _canvas.Children.Add(e);
                }
                // reset path
                _path.Clear();
            }
        }

        /// <summary>
        /// From idle this re-initializes at once. From phase 1 or 2 it flips the sign to start the
        /// rewind, leaving _phaseRatio where it was for the rewind to count down.
        /// </summary>
        private void ResetPhase() {
            if (_phase == 0) InitPhase();
            else {
                _phase = -_phase;
                _tbStart.Opacity = 0.2;
                _tbTyping.Opacity = 0.2;
            }
        }

        #endregion phases

        #region helpers

        /// <summary>
        /// Euclidean distance, truncated toward zero.
        /// </summary>
        int Distance(Point2D M1, Point2D M2) {
            return (int)Math.Sqrt(((M1.X - M2.X) * (M1.X - M2.X)) + ((M1.Y - M2.Y) * (M1.Y - M2.Y)));
        }

        /// <summary>
        /// angle between Y top and (M1,M2) vector
        /// </summary>
        /// <param name="M1"></param>
        /// <param name="M2"></param>
        /// <returns>value betwwen - pi and + pi</returns>
        double Angle(Point2D M1, Point2D M2) {
            // Screen Y grows downward, so the Y difference is flipped, and subtracting from π/2
            // turns the atan2 result into an angle measured clockwise from straight up. With atan2
            // in (−π, π], the result lies in [−π/2, 3π/2). Example: M2 straight above M1 gives 0,
            // and M2 straight to the right gives π/2.
            return Math.PI / 2 - Math.Atan2(M1.Y - M2.Y, M2.X - M1.X);
        }

        /// <summary>
        /// Wraps the difference by 2π once and returns its size, which stays within [0, π] for the
        /// angle ranges used here. Example: 11π/6 against π/6 gives d = 5π/3, wrapped to −π/3,
        /// result π/3.
        /// </summary>
        double DeltaAngle(double A1, double A2) {
            double d = A1 - A2;
            if (d < -Math.PI) d += 2 * Math.PI;
            if (d > Math.PI) d -= 2 * Math.PI;

            return Math.Abs(d);
        }

        #endregion helpers
    }
}
