/*
 * Shows a horizontal strip of images inside a scroll viewer, moved either by gaze or by page
 * commands. The constructor builds a ScrollViewer holding a horizontal StackPanel with one Image
 * per path from Media.GetListImages(). In eye-tracking input mode it also starts a 50 ms timer
 * whose ticks call TrackerScroll. TrackerScroll and the First, Previous and Next overrides all
 * write the same offset field, _HScrollPos, clamped to the viewer's ScrollableWidth. Clear stops
 * the timer before the base clear.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GazeSpeaker {
    public class CellControlHScrollViewer : CellControl {

        /* Log */
        private readonly log4net.ILog log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ScrollViewer _scroll;
        private StackPanel _panel;
        private ScreenArea _area;

        /// <summary>
        /// Polls the gaze every 50 ms once started, and keeps ticking until Clear stops it.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// The offset is kept here rather than read back from the ScrollViewer, so every scroll
        /// method steps from the last value these methods set themselves.
        /// </summary>
        double _HScrollPos = 0;
        double _HScrollSize = 0;

        public CellControlHScrollViewer(System.Windows.Controls.Grid g, ScreenArea area, bool editMode)
            : base(g, area) {
            try {
                // In edit mode only a placeholder label is shown; returning here leaves _area,
                // _scroll and _panel unset and the timer not started.
                if (editMode) {
                    Label _empty = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeHScrollViewer);
                    this.Container.Children.Add(_empty);
                    return;
                }
                this._area = area;

                _scroll = CellDisplayParts.ScrollViewer(area);
                this.Container.Children.Add(_scroll);

                _panel = CellDisplayParts.Panel(area);
                _panel.Orientation = Orientation.Horizontal;
                // The panel height matches the cell, so the images are laid out in one row of that
                // height.
                _panel.Height = area.H;
                _scroll.Content = _panel;

                foreach (string s in Media.GetListImages()) {
                    Image image = new Image();
                    image.VerticalAlignment = VerticalAlignment.Top;
                    image.HorizontalAlignment = HorizontalAlignment.Left;
                    image.Source = new BitmapImage(new Uri(s));
                    _panel.Children.Add(image);
                }

                timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                timer.Tick += TrackerScroll;
                // The timer is started only in eye-tracking mode; in other modes only the page
                // commands scroll the strip.
                if (GazeSettings.Global.InputMode == (int)InputMode.EyeTracking) timer.Start();

            } catch (Exception e) {
                log.Error("init", e);
            }
        }

        #region autoscroll

        public void TrackerScroll(object sender, EventArgs e) {
            try {
                Point2D p = GazeTracker.GetGazePointCorrected();

                // Gaze outside the cell's rectangle is ignored, so looking elsewhere leaves the
                // strip still.
                if (p.X < this._area.X || p.X > this._area.X + this._area.W || p.Y < this._area.Y || p.Y > this._area.Y + this._area.H)
                    return;

                int dh = 0;
                _HScrollSize = _scroll.ScrollableWidth;
                // The left and right 30% of the cell scroll the strip and the middle 40% is a dead
                // zone; speed grows by one step per 5% of width into the edge band. Example with W
                // = 1000 and gaze 100 px from the left edge: (300 − 100) / 50 = 4, so dh = −4
                // before the user speed factor.
                if (p.X - this._area.X < this._area.W * 0.3) {
                    dh = -(int)((this._area.W * 0.3 - (p.X - this._area.X)) / (this._area.W * 0.05));
                }
                else if (p.X - this._area.X > this._area.W * 0.7) {
                    dh = (int)((p.X - this._area.X - this._area.W * 0.7) / (this._area.W * 0.05));
                }

                if (dh != 0) {
                    // Clamped between 0 and ScrollableWidth, so scrolling past either end stops at
                    // that end.
                    _HScrollPos = Math.Min(_HScrollSize, Math.Max(0, _HScrollPos + dh * GazeSettings.User.ScrollingSpeedHorizontal));
                    _scroll.ScrollToHorizontalOffset(_HScrollPos);
                }
            } catch (Exception ee) {
                log.Error("scroll", ee);
            }
        }

        #endregion autoscroll

        public override void First() {
            try {
                _HScrollPos = 0;
                _scroll.ScrollToHorizontalOffset(_HScrollPos);
            } catch (Exception e) {
                log.Error("scroll to start", e);
            }
        }

        public override void Previous() {
            try {
                _HScrollSize = _scroll.ScrollableWidth;
                // Pages back by one cell width, clamped at 0.
                _HScrollPos = Math.Min(_HScrollSize, Math.Max(0, _HScrollPos - _area.W));
                _scroll.ScrollToHorizontalOffset(_HScrollPos);
            } catch (Exception e) {
                log.Error("scroll previous", e);
            }
        }

        public override void Next() {
            try {
                _HScrollSize = _scroll.ScrollableWidth;
                // Pages forward by one cell width, clamped at ScrollableWidth, which is reread
                // first so a change in content width is taken into account.
                _HScrollPos = Math.Min(_HScrollSize, Math.Max(0, _HScrollPos + _area.W));
                _scroll.ScrollToHorizontalOffset(_HScrollPos);
            } catch (Exception e) {
                log.Error("scroll next", e);
            }
        }

        public override void Clear() {
            try {
                timer.Stop();
                base.Clear();
            } catch (Exception e) {
                log.Error("clear", e);
            }
        }
    }
}
