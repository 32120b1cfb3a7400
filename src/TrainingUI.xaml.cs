/*
 * Runs a full-screen gaze training window. A 20 ms DispatcherTimer, started only in eye-tracker
 * input mode, polls GazeTracker and sends the corrected gaze point to whichever mode is active on
 * each tick. The modes are bubble trails, fading colour spots, an image that follows the gaze, and
 * a ten-second heat-map recording that is then drawn with a numbered scan path. Turning on
 * bubbles, colours or the effect turns the other two off, starting a heat map turns all three off,
 * and the tick handler checks them in a fixed priority order. Routed-event handlers also show
 * random animations, a cycling picture set, a cycling video and a screen grid, from file lists
 * read once at start; all shared state is touched on the window's dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace GazeSpeaker
{
    /// <summary>
    /// Interaction logic for TrainingUI.xaml
    /// </summary>
    public partial class TrainingUI : Window
    {
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Full file paths per media kind, filled once by InitializeMedia; an empty array makes the
        /// matching toggle do nothing. Animations and Effects are both read from
        /// Utilities.DirectoryObjects.
        /// </summary>
        private string[] Animations;
        private string[] Effects;
        private string[] Pictures;
        private string[] Videos;

        /// <summary>
        /// Drives all gaze-dependent work at one tick per 20 ms; it is stopped only in StopWindow.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// Rate limit for bubble creation: started by ToggleBubbles or ToggleColors and restarted
        /// by GenerateBubbles after each bubble.
        /// </summary>
        private Stopwatch Chrono = new Stopwatch();
        private Stopwatch mChrono = new Stopwatch();
        /// <summary>
        /// Bounds heat-map acquisition to 10 s; restarted when acquisition begins, stopped on
        /// display and on clear.
        /// </summary>
        private Stopwatch ChronoHeatMap = new Stopwatch();
        /// <summary>
        /// Measures how long the current blink has lasted, checked against
        /// GazeSettings.User.BlinkingSpeedMax in ActivateEye.
        /// </summary>
        private Stopwatch ChronoBlink = new Stopwatch();

        private Random rnd = new Random();

        /// <summary>
        /// Index of the next file to show in Pictures and Videos; each wraps back to 0 after the
        /// last file.
        /// </summary>
        private Int32 PictureIndex = 0;
        private Int32 VideoIndex = 0;
        private Boolean EffectsActivated = false;

        /// <summary>
        /// Each bubble lives both in this list and in GridBubbles.Children; every add and remove
        /// updates both, so the list mirrors what is on screen.
        /// </summary>
        private List<Ellipse> Bubbles = new List<Ellipse>();
        private Boolean BubblesActivated = false;

        private List<Ellipse> Colors = new List<Ellipse>();
        private Boolean ColorsActivated = false;

        /// <summary>
        /// Palette that GenerateBubbles and GenerateColors pick from uniformly with rnd.Next(0,
        /// Count), whose upper bound is exclusive.
        /// </summary>
        private Brush[] ListColors = { Brushes.AliceBlue, Brushes.AntiqueWhite, Brushes.Aqua, Brushes.Aquamarine, Brushes.Azure, Brushes.Beige, Brushes.Bisque, Brushes.Black, Brushes.BlanchedAlmond, Brushes.Blue, Brushes.BlueViolet, Brushes.Brown, Brushes.BurlyWood, Brushes.CadetBlue, Brushes.Chartreuse, Brushes.Chocolate, Brushes.Coral, Brushes.CornflowerBlue, Brushes.Cornsilk, Brushes.Crimson, Brushes.Cyan, Brushes.DarkBlue, Brushes.DarkCyan, Brushes.DarkGoldenrod, Brushes.DarkGray, Brushes.DarkGreen, Brushes.DarkKhaki, Brushes.DarkMagenta, Brushes.DarkOliveGreen, Brushes.DarkOrange, Brushes.DarkOrchid, Brushes.DarkRed, Brushes.DarkSalmon, Brushes.DarkSeaGreen, Brushes.DarkSlateBlue, Brushes.DarkSlateGray, Brushes.DarkTurquoise, Brushes.DarkViolet, Brushes.DeepPink, Brushes.DeepSkyBlue, Brushes.DimGray, Brushes.DodgerBlue, Brushes.Firebrick, Brushes.FloralWhite, Brushes.ForestGreen, Brushes.Fuchsia, Brushes.Gainsboro, Brushes.GhostWhite, Brushes.Gold, Brushes.Goldenrod, Brushes.Gray, Brushes.Green, Brushes.GreenYellow, Brushes.Honeydew, Brushes.HotPink, Brushes.IndianRed, Brushes.Indigo, Brushes.Ivory, Brushes.Khaki, Brushes.Lavender, Brushes.LavenderBlush, Brushes.LawnGreen, Brushes.LemonChiffon, Brushes.LightBlue, Brushes.LightCoral, Brushes.LightCyan, Brushes.LightGoldenrodYellow, Brushes.LightGray, Brushes.LightGreen, Brushes.LightPink, Brushes.LightSalmon, Brushes.LightSeaGreen, Brushes.LightSkyBlue, Brushes.LightSlateGray, Brushes.LightSteelBlue, Brushes.LightYellow, Brushes.Lime, Brushes.LimeGreen, Brushes.Linen, Brushes.Magenta, Brushes.Maroon, Brushes.MediumAquamarine, Brushes.MediumBlue, Brushes.MediumOrchid, Brushes.MediumPurple, Brushes.MediumSeaGreen, Brushes.MediumSlateBlue, Brushes.MediumSpringGreen, Brushes.MediumTurquoise, Brushes.MediumVioletRed, Brushes.MidnightBlue, Brushes.MintCream, Brushes.MistyRose, Brushes.Moccasin, Brushes.NavajoWhite, Brushes.Navy, Brushes.OldLace, Brushes.Olive, Brushes.OliveDrab, Brushes.Orange, Brushes.OrangeRed, Brushes.Orchid, Brushes.PaleGoldenrod, Brushes.PaleGreen, Brushes.PaleTurquoise, Brushes.PaleVioletRed, Brushes.PapayaWhip, Brushes.PeachPuff, Brushes.Peru, Brushes.Pink, Brushes.Plum, Brushes.PowderBlue, Brushes.Purple, Brushes.Red, Brushes.RosyBrown, Brushes.RoyalBlue, Brushes.SaddleBrown, Brushes.Salmon, Brushes.SandyBrown, Brushes.SeaGreen, Brushes.SeaShell, Brushes.Sienna, Brushes.Silver, Brushes.SkyBlue, Brushes.SkyBlue, Brushes.SlateBlue, Brushes.SlateGray, Brushes.Snow, Brushes.SpringGreen, Brushes.SteelBlue, Brushes.Tan, Brushes.Teal, Brushes.Thistle, Brushes.Tomato, Brushes.Turquoise, Brushes.Violet, Brushes.Wheat, Brushes.White, Brushes.WhiteSmoke, Brushes.Yellow, Brushes.YellowGreen };

        /// <summary>
        /// Kernel stamped onto HeatMap for each gaze sample: 45 cells in a 7x7 square without its
        /// four corners, weight 4 at the centre, 3 on the eight neighbours, 2 on the next 12 cells
        /// and 1 on the outer 24, so one sample adds 76 in total.
        /// </summary>
        private Offset[] LOffset = { new Offset(-2, -3, 1), new Offset(-1, -3, 1), new Offset(0, -3, 1), new Offset(1, -3, 1), new Offset(2, -3, 1), new Offset(-3, -2, 1), new Offset(-2, -2, 1), new Offset(-1, -2, 2), new Offset(0, -2, 2), new Offset(1, -2, 2), new Offset(2, -2, 1), new Offset(3, -2, 1), new Offset(-3, -1, 1), new Offset(-2, -1, 2), new Offset(-1, -1, 3), new Offset(0, -1, 3), new Offset(1, -1, 3), new Offset(2, -1, 2), new Offset(3, -1, 1), new Offset(-3, 0, 1), new Offset(-2, 0, 2), new Offset(-1, 0, 3), new Offset(0, 0, 4), new Offset(1, 0, 3), new Offset(2, 0, 2), new Offset(3, 0, 1), new Offset(-3, 1, 1), new Offset(-2, 1, 2), new Offset(-1, 1, 3), new Offset(0, 1, 3), new Offset(1, 1, 3), new Offset(2, 1, 2), new Offset(3, 1, 1), new Offset(-3, 2, 1), new Offset(-2, 2, 1), new Offset(-1, 2, 2), new Offset(0, 2, 2), new Offset(1, 2, 2), new Offset(2, 2, 1), new Offset(3, 2, 1), new Offset(-2, 3, 1), new Offset(-1, 3, 1), new Offset(0, 3, 1), new Offset(1, 3, 1), new Offset(2, 3, 1) };
        /// <summary>
        /// Scan path in screen coordinates; a point is appended only when the gaze lies more than
        /// 200 from the last appended point.
        /// </summary>
        private List<Point2D> PathHeatMap = new List<Point2D>();
        private Point2D CurrentPathPoint = new Point2D();
        private HeatMapMode HeatMapStep = HeatMapMode.Stopped;
        /// <summary>
        /// Sample counters indexed [column, row] on a 500 x 300 grid stretched over the primary
        /// screen.
        /// </summary>
        private Int32[,] HeatMap = new Int32[500, 300];

        /// <summary>
        /// Cycle Stopped -&gt; Acquisition -&gt; Display -&gt; Stopped, advanced by ToggleHeatMap;
        /// AcquireHeatMap also moves Acquisition to Display after 10 s.
        /// </summary>
        private enum HeatMapMode { Stopped, Acquisition, Display};

        public TrainingUI()
        {
			// A failure anywhere in setup is only logged, so the window can still open with the
			// later setup steps skipped.
			try
			{
                InitializeComponent();

                InitializeMedia();
                InitializeTracking();

                // Each eye indicator shows only the first character of its localized label.
                RightEye.Content = Localization.Strings.TrackingEyeRight.Substring(0, 1);
                LeftEye.Content = Localization.Strings.TrackingEyeLeft.Substring(0, 1);
			}
			catch (Exception e)
			{
				log.Error("main", e);
			}
		}

        /// <summary>
        /// Each directory is read on its own; if GetFiles throws, for example because the directory
        /// is missing, that list becomes empty and the other lists are unaffected.
        /// </summary>
        public void InitializeMedia()
        {
			try
			{
                Animations = System.IO.Directory.GetFiles(Utilities.DirectoryObjects, "*.*");
			}
			catch
			{
                Animations = new String[0];
			}

            try
            {
                // Effects reads the same directory as Animations.
                Effects = System.IO.Directory.GetFiles(Utilities.DirectoryObjects, "*.*");
            }
            catch
            {
                Effects = new String[0];
            }

            try
            {
                Pictures = System.IO.Directory.GetFiles(Utilities.DirectoryTrainingImages, "*.*");
            }
            catch
            {
                Pictures = new String[0];
            }

            try
            {
                Videos = System.IO.Directory.GetFiles(Utilities.DirectoryVideos, "*.*");
            }
            catch
            {
                Videos = new String[0];
            }
        }

        public void InitializeTracking()
        {
			try
			{
                // In any other input mode the timer never starts, so no gaze mode, heat map or
                // blink display updates, while the media toggles still work.
                if (GazeSettings.Global.InputMode == GazeSettings.SettingInputMode.EyeTracker)
                {
					// 20 ms gives about 50 ticks per second; the step sizes in the bubble, colour
					// and heat-map code are applied per tick, so their speed in real time depends
					// on this interval.
					timer.Interval = new TimeSpan(0, 0, 0, 0, 20);
					// Runs on every visit, so the handler is removed first to be added once.
					timer.Tick -= HandlerTracker;
					timer.Tick += HandlerTracker;
					timer.Start();                    
                }
			}
			catch (Exception e)
			{
				log.Error("init tracker", e);
			}
        }

        private void HandlerTracker(Object sender, EventArgs e)
        {
			try
			{
                Point2D RightEye = new Point2D();
                RightEye = GazeTracker.GetEyeRight();

                Point2D LeftEye = new Point2D();
                LeftEye = GazeTracker.GetEyeLeft();

                // Existing bubbles and colour spots keep growing and fading even while no gaze is
                // tracked, because these two steps run before the tracking check.
                if (BubblesActivated)
                    ActivateBubbles();

                if (ColorsActivated)
                    ActivateColors();

                if (GazeTracker.GazeTrackingActivated())
                {
                    // Only one gaze mode runs per tick, in this priority: bubbles, colours,
                    // effect, heat-map acquisition, then the plain gaze pointers; while bubbles
                    // are on, heat-map samples are not taken even if acquisition has started.
                    if (BubblesActivated)
                        GenerateBubbles();
                    else if (ColorsActivated)
                        GenerateColors();
                    else if (EffectsActivated)
                        ActivateEffect();
                    else if (HeatMapStep == HeatMapMode.Acquisition)
                        AcquireHeatMap();
                    else
                        ActivateEye();
                }
                else
                {
                    // Lost tracking hides the pointers and the effect image; they are shown again
                    // by whichever mode next runs with tracking.
                    GazePointer.Visibility = Visibility.Collapsed;
                    GazePointerRight.Visibility = Visibility.Collapsed;
                    GazePointerLeft.Visibility = Visibility.Collapsed;
                    EffectObject.Visibility = Visibility.Collapsed;
                }
            }
			catch (Exception exception)
			{
				log.Error("handler tracker", exception);
			}
        }

        /// <summary>
        /// Places the combined, right and left gaze pointers, colours each eye label while that eye
        /// blinks (right green, left red), then times the blink.
        /// </summary>
        private void ActivateEye()
        {
            try
            {
                // Eye
                Point2D GazePoint = new Point2D();
                GazePoint = GazeTracker.GetGazePointCorrected();
                GazePointer.Margin = ScreenPositionning.PositionObject(GazePoint.X, GazePoint.Y, GazePointer.Width);
                GazePointer.Visibility = Visibility.Visible;

                // Right Eye
                Point2D GazePointRight = new Point2D();
                GazePointRight = GazeTracker.GetGazePointRight();
                GazePointerRight.Margin = ScreenPositionning.PositionObject(GazePointRight.X, GazePointRight.Y, GazePointerRight.Width);
                GazePointerRight.Visibility = Visibility.Visible;

                if (GazeTracker.IsBlinkingRight())
                    RightEye.Background = Brushes.Green;
                else
                    RightEye.Background = Brushes.Transparent;

                // Left eye
                Point2D GazePointLeft = new Point2D();
                GazePointLeft = GazeTracker.GetGazePointLeft();
                GazePointerLeft.Margin = ScreenPositionning.PositionObject(GazePointLeft.X, GazePointLeft.Y, GazePointerLeft.Width);
                GazePointerLeft.Visibility = Visibility.Visible;

                if (GazeTracker.IsBlinkingLeft())
                    LeftEye.Background = Brushes.Red;
                else
                    LeftEye.Background = Brushes.Transparent;

                // The stopwatch restarts only on the first tick of a blink, so it measures from
                // the blink's start rather than from the latest tick.
                if (GazeTracker.IsBlinking() && (!ChronoBlink.IsRunning))
                    ChronoBlink.Restart();

                if (GazeTracker.IsBlinking())
                {
                    // A blink held longer than BlinkingSpeedMax ms is reset and its timer stopped;
                    // a blink reset elsewhere stops it too, so the next blink is timed from its
                    // own start.
                    if (ChronoBlink.IsRunning && (ChronoBlink.ElapsedMilliseconds > GazeSettings.User.BlinkingSpeedMax))
                    {
                        GazeTracker.ResetBlinking();
                        ChronoBlink.Stop();
                    }
                }
                else ChronoBlink.Stop();
            }
			catch (Exception e)
			{
				log.Error("activate eye", e);
			}
        }

        /// <summary>
        /// Moves the effect image to the corrected gaze point through
        /// ScreenPositionning.PositionObject, using the image width, and shows it.
        /// </summary>
        private void ActivateEffect()
        {
            try
            {
                Point2D GazePoint = new Point2D();
                GazePoint = GazeTracker.GetGazePointCorrected();

                EffectObject.Margin = ScreenPositionning.PositionObject(GazePoint.X, GazePoint.Y, EffectObject.Width);
                EffectObject.Visibility = Visibility.Visible;
            }
            catch (Exception e)
            {
                log.Error("activate effect", e);
            }
        }

        /// <summary>
        /// Called every tick in Acquisition mode: once 10 s have passed it hands over to
        /// DisplayHeatMap; otherwise it maps the gaze point to a grid cell, stamps LOffset around
        /// it and extends the path.
        /// </summary>
        private void AcquireHeatMap()
        {
			try
			{
                // Checked before sampling, so no sample is taken after 10 000 ms; at 20 ms per
                // tick that is about 500 samples.
                if (ChronoHeatMap.ElapsedMilliseconds > 10000)
                {
                    DisplayHeatMap();
                    return;
                }

				Point2D GazePoint = new Point2D();
				GazePoint = GazeTracker.GetGazePointCorrected();

                // Example on a 1920 x 1080 screen: gaze (960, 540) gives column 500*960/1920 = 250
                // and row 300*540/1080 = 150. The cast truncates toward zero, so a coordinate
                // slightly below 0 still lands in cell 0, while gaze further off-screen falls
                // outside the grid and is ignored below.
                Int32 column = (Int32)(HeatMap.GetLength(0) * GazePoint.X / SystemParameters.PrimaryScreenWidth);
                Int32 row = (Int32)(HeatMap.GetLength(1) * GazePoint.Y / SystemParameters.PrimaryScreenHeight);

                if (column >= 0 && column < HeatMap.GetLength(0) && row >= 0 && row < HeatMap.GetLength(1))
                {
                    // Kernel cells that fall off the grid are dropped one by one, so a gaze near
                    // the border still counts in the cells that remain inside.
                    foreach (Offset item in LOffset)
                    {
                        var x = column + item.dx;
                        var y = row + item.dy;
                        if (x >= 0 && x < HeatMap.GetLength(0) && y >= 0 && y < HeatMap.GetLength(1))
                            HeatMap[x, y] += item.weight;
                    }

                    // The first sample always starts the path; after that a sample is recorded
                    // only if it lies more than 200 from CurrentPathPoint.
                    if (PathHeatMap.Count == 0 || Point2D.Distance(GazePoint, CurrentPathPoint) > 200)
                        PathHeatMap.Add(GazePoint);

                    // CurrentPathPoint follows the last recorded point, not the latest gaze, so
                    // slow drift accumulates until it passes 200 and adds a point.
                    CurrentPathPoint = PathHeatMap.Last();
                }
			}
			catch (Exception e)
			{
				log.Error("acquire heatmap", e);
			}
        }

        /// <summary>
        /// Adds at most one bubble per 100 ms at the gaze point, though the timer ticks every 20
        /// ms.
        /// </summary>
        private void GenerateBubbles()
        {
            try
            {
                Point2D GazePoint = new Point2D();
                GazePoint = GazeTracker.GetGazePointCorrected();

                if (Chrono.ElapsedMilliseconds > 100)
                {
                    Ellipse Bubble = new Ellipse();

                    Bubble.Style = (Style)this.FindResource("Bubbles");
                    // A new bubble is 1% of screen width across, e.g. 19.2 on a 1920-wide screen,
                    // filled with a random palette colour.
                    Bubble.Width = 0.01 * SystemParameters.PrimaryScreenWidth;
                    Bubble.Height = Bubble.Width;
                    Bubble.Margin = ScreenPositionning.PositionObject(GazePoint.X, GazePoint.Y, Bubble.Width);
                    Bubble.Fill = ListColors[rnd.Next(0, ListColors.Count())];

                    GridBubbles.Children.Add(Bubble);
                    Bubbles.Add(Bubble);

                    Chrono.Restart();
                }
            }
			catch (Exception e)
			{
				log.Error("generate bubbles", e);
			}
        }

        /// <summary>
        /// Each tick grows every bubble, fades it according to its size, then removes bubbles
        /// taller than 40% of screen height.
        /// </summary>
        private void ActivateBubbles()
        {
			try
			{
				Point2D GazePoint = new Point2D();
                GazePoint = GazeTracker.GetGazePointCorrected();

				double hmax = 0.4 * SystemParameters.PrimaryScreenHeight;
				
				foreach(Ellipse item in Bubbles)
				{
					// Example at 1080 high: h = (Int32)10.8 = 10 and hmax = 432; a 19.2-wide
					// bubble reaches 439.2 after 42 ticks, about 0.84 s, and is then removed.
					Int32 h = (Int32)(0.01 * SystemParameters.PrimaryScreenHeight);
					// Shifting left and top by h/2 (integer division, 5 in the example) while
					// growing by h keeps the bubble roughly centred where it was created.
					item.Margin = new Thickness(item.Margin.Left - h / 2, item.Margin.Top - h / 2, 0, 0);
					item.Width += h;
					item.Height += h;
					// Opacity falls linearly with height, from just under 0.5 after the first
					// growth step (0.466 in the example) toward 0 at hmax.
					item.Opacity = (1 - item.Height / hmax) * 0.5;
				}

				for (Int32 k = 0; k < Bubbles.Count(); k++)
				{
					if (Bubbles[k].Height > hmax)
					{
						GridBubbles.Children.Remove(Bubbles[k]);
						Bubbles.RemoveAt(k);
					}
				}
			}
			catch (Exception ex)
			{
				log.Error("activate bubbles", ex);
			}
        }

        /// <summary>
        /// Unlike bubbles there is no rate limit: a spot is added on every tracked tick, 2, 3 or 4
        /// % of screen width across, since rnd.Next excludes its upper bound.
        /// </summary>
        private void GenerateColors()
        {
            try
            {
                Point2D GazePoint = new Point2D();
                GazePoint = GazeTracker.GetGazePointCorrected();

                Ellipse Color = new Ellipse();

                Color.Style = (Style)this.FindResource("Colors");
                Color.Width = rnd.Next(2, 5) * 0.01 * SystemParameters.PrimaryScreenWidth;
                Color.Height = Color.Width;
                Color.Margin = ScreenPositionning.PositionObject(GazePoint.X, GazePoint.Y, Color.Width);
                Color.Fill = ListColors[rnd.Next(0, ListColors.Count())];

                GridColors.Children.Add(Color);
                Colors.Add(Color);
            }
			catch (Exception e)
			{
				log.Error("generate colors", e);
			}
        }

        /// <summary>
        /// Every spot loses 0.005 opacity per tick and is removed once it reaches 0; a spot
        /// starting at opacity 1 lasts about 200 ticks, about 4 s at 20 ms.
        /// </summary>
        private void ActivateColors()
        {
            try
            {
				Point2D GazePoint = new Point2D();
				GazePoint = GazeTracker.GetGazePointCorrected();

				// Math.Max clamps to exactly 0, which the equality test below needs in order to
				// match.
				foreach (Ellipse item in Colors)
					item.Opacity = Math.Max(0, item.Opacity - 0.005);

				for (Int32 k = 0; k < Colors.Count(); k++)
				{
					if (Colors[k].Opacity == 0)
					{
						GridColors.Children.Remove(Colors[k]);
						Colors.RemoveAt(k);
					}
				}
            }
			catch (Exception e)
			{
				log.Error("activate colors", e);
			}
        }

        /// <summary>
        /// A call hides a visible animation, otherwise shows a new random one; nothing happens when
        /// the objects directory gave no files, because the other overload indexes Animations
        /// directly.
        /// </summary>
        private void ToggleObject(Object sender, RoutedEventArgs e)
        {
			try
			{
				if (Animations.Count() > 0)
				{
					if (Animation.Visibility == System.Windows.Visibility.Visible)
						Animation.Visibility = Visibility.Collapsed;
					else
						ToggleObject();
				}
			}
			catch (Exception exception)
			{
				log.Error("toggle object", exception);
			}
        }

        private void ToggleObject()
        {
			try
			{
				// The top-left corner is random within the middle 60% of the screen: on 1920 x
				// 1080, left in 384..1535 and top in 216..863, as rnd.Next excludes its upper
				// bound; a 216-high image there can reach past the 80% line.
				Int32 xmin = (Int32)(0.2 * SystemParameters.PrimaryScreenWidth), xmax = (Int32)(0.8 * SystemParameters.PrimaryScreenWidth);
				Int32 ymin = (Int32)(0.2 * SystemParameters.PrimaryScreenHeight), ymax = (Int32)(0.8 * SystemParameters.PrimaryScreenHeight);
				Animation.Margin = new Thickness(rnd.Next(xmin, xmax), rnd.Next(ymin, ymax), 0, 0);
				Animation.Source = new BitmapImage(new Uri(Animations[rnd.Next(Animations.Count())]));
				// IconObject mirrors whichever image is currently shown.
				IconObject.Source = Animation.Source;
				Animation.Width = 0.2 * SystemParameters.PrimaryScreenHeight;
				Animation.Height = 0.2 * SystemParameters.PrimaryScreenHeight;
				Animation.Visibility = Visibility.Visible;
			}
			catch (Exception e)
			{
				log.Error("toggle object", e);
			}
        }

        /// <summary>
        /// When off, hides the gaze pointers, turns bubbles and colours off, loads an effect image
        /// and sets EffectsActivated so the tick handler moves the image with the gaze; when on,
        /// DisableEffect reverses this.
        /// </summary>
        private void ToggleEffect(Object sender, RoutedEventArgs e)
        {
            try
            {
                if (Effects.Count() > 0)
                {
                    if (EffectsActivated)
                        DisableEffect();
                    else
                    {
						GazePointers.Visibility = System.Windows.Visibility.Collapsed;

						if (BubblesActivated)
							ToggleBubbles();

						if (ColorsActivated)
							ToggleColors();

						ToggleEffect();

						EffectsActivated = true;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("toggle effect", ex);
            }
        }

        /// <summary>
        /// Only clears the flag and restores visibility; the loaded image source stays on
        /// EffectObject.
        /// </summary>
        private void DisableEffect()
        {
            try
            {
                EffectsActivated = false;
                EffectObject.Visibility = Visibility.Collapsed;
                GazePointers.Visibility = Visibility.Visible;
            }
			catch (Exception e)
			{
				log.Error("disable effect", e);
			}
        }

        /// <summary>
        /// Picks a random file from Animations, which InitializeMedia reads from the same directory
        /// as Effects, sizes it to a square 20% of screen height and mirrors it on IconEffect.
        /// </summary>
        private void ToggleEffect()
        {
            try
            {
                EffectObject.Source = new BitmapImage(new Uri(Animations[rnd.Next(Animations.Count())]));
                IconEffect.Source = EffectObject.Source;
                EffectObject.Width = 0.2 * SystemParameters.PrimaryScreenHeight;
                EffectObject.Height = 0.2 * SystemParameters.PrimaryScreenHeight;
                EffectObject.Visibility = Visibility.Visible;
            }
			catch (Exception e)
			{
				log.Error("toggle effect", e);
			}
        }

        private void ToggleBubbles(Object sender, RoutedEventArgs e)
        {
            ToggleBubbles();
        }

        /// <summary>
        /// Off: removes every bubble from both the grid and the list and shows the gaze pointers
        /// again. On: starts Chrono, switches off the effect and colours, and hides the pointers.
        /// </summary>
        private void ToggleBubbles()
        {
			try
			{
				if (BubblesActivated)
				{
					BubblesActivated = false;

					foreach (Ellipse item in Bubbles)
						GridBubbles.Children.Remove(item);

					Bubbles.Clear();

					GazePointers.Visibility = System.Windows.Visibility.Visible;
				}
				else
				{
					// Start resumes rather than resets, so Chrono keeps its elapsed time from
					// earlier sessions; on first use it starts from 0 and the first bubble comes
					// after 100 ms.
					Chrono.Start();

					if (EffectsActivated)
						DisableEffect();

					// ToggleBubbles and ToggleColors call each other only in their switch-on
					// branches and only when the other is active, so the call lands in the other's
					// switch-off branch and does not loop back.
					if (ColorsActivated)
						ToggleColors();

					GazePointers.Visibility = System.Windows.Visibility.Collapsed;

					BubblesActivated = true;
				}
			}
			catch (Exception e)
			{
				log.Error("toggle bubbles", e);
			}
        }

        private void ToggleColors(Object sender, RoutedEventArgs e)
        {
            ToggleColors();
        }

        /// <summary>
        /// Mirrors ToggleBubbles for the colour spots, Colors list and GridColors.
        /// </summary>
        private void ToggleColors()
        {
			try
			{
				if (ColorsActivated)
				{
					ColorsActivated = false;

					foreach (Ellipse item in Colors)
						GridColors.Children.Remove(item);

					Colors.Clear();

					GazePointers.Visibility = System.Windows.Visibility.Visible;
				}
				else
				{
					Chrono.Start();

					if (EffectsActivated)
						DisableEffect();

					if (BubblesActivated)
						ToggleBubbles();

					GazePointers.Visibility = System.Windows.Visibility.Collapsed;

					ColorsActivated = true;
				}
			}
			catch (Exception e)
			{
				log.Error("toggle colors", e);
			}
        }

        /// <summary>
        /// Flips the grid overlay; unlike the media toggles it needs no files.
        /// </summary>
        private void ToggleGrid(Object sender, RoutedEventArgs e)
        {
			try
			{
				if(ScreenGrid.Visibility == System.Windows.Visibility.Visible)
					ScreenGrid.Visibility = Visibility.Collapsed;
				else
					ScreenGrid.Visibility = Visibility.Visible;
			}
			catch (Exception exception)
			{
				log.Error("toggle grid", exception);
			}
        }

        /// <summary>
        /// Hides a visible picture, or shows the next one full-screen; does nothing if the picture
        /// directory gave no files.
        /// </summary>
        private void ToggleImageSet(Object sender, RoutedEventArgs e)
        {
			try
			{
				if (Pictures.Count() > 0)
				{
					if (ImageSet.Visibility == System.Windows.Visibility.Visible)
						ImageSet.Visibility = Visibility.Collapsed;
					else
						ToggleImageSet();
				}
			}
			catch (Exception exception)
			{
				log.Error("toggle image set", exception);
			}
        }

        /// <summary>
        /// Shows Pictures[PictureIndex] then advances the index with wrap-around: with 3 pictures,
        /// successive calls show 0, 1, 2, 0.
        /// </summary>
        private void ToggleImageSet()
        {
			try
			{
				ImageSet.Source = new BitmapImage(new Uri(Pictures[PictureIndex]));
				ImageSet.Width = SystemParameters.PrimaryScreenWidth;
				ImageSet.Height = SystemParameters.PrimaryScreenHeight;
				ImageSet.Visibility = Visibility.Visible;

				if (PictureIndex < Pictures.Count() - 1)
					PictureIndex++;
				else
					PictureIndex = 0;
			}
			catch (Exception e)
			{
				log.Error("toggle image set 2", e);
			}
        }

        /// <summary>
        /// A visible player is stopped and hidden; otherwise the next video starts, provided the
        /// video directory gave files.
        /// </summary>
        private void ToggleVideo(Object sender, RoutedEventArgs e)
        {
            try
            {
                if (Videos.Count() > 0)
                {
                    if (VideoPlayer.Visibility == System.Windows.Visibility.Visible)
                    {
                        VideoPlayer.Stop();
                        VideoPlayer.Visibility = Visibility.Collapsed;
                    }
                    else
                        ToggleVideo();
                }
            }
			catch (Exception exception)
			{
				log.Error("toggle video", exception);
			}
        }

        /// <summary>
        /// Loads Videos[VideoIndex] at half screen width, plays it and advances the index with the
        /// same wrap-around as the pictures.
        /// </summary>
        private void ToggleVideo()
        {
			try
			{
				VideoPlayer.Source = new Uri(Videos[VideoIndex]);
				VideoPlayer.Width = SystemParameters.PrimaryScreenWidth / 2;
				// Manual loaded behaviour lets the Play call here and the Stop call in the handler
				// control the MediaElement.
				VideoPlayer.LoadedBehavior = System.Windows.Controls.MediaState.Manual;
				VideoPlayer.Play();
				VideoPlayer.Visibility = Visibility.Visible;

				if (VideoIndex < Videos.Count() - 1)
					VideoIndex++;
				else
					VideoIndex = 0;
			}
			catch (Exception e)
			{
				log.Error("toggle video 2", e);
			}
        }

        /// <summary>
        /// The timer is stopped first so ticks no longer update this window once
        /// Navigation.SwitchToMain(this) runs.
        /// </summary>
        private void StopWindow(Object sender, RoutedEventArgs e)
        {
			try
			{
				timer.Stop();
				Navigation.SwitchToMain(this);
			}
			catch (Exception exception)
			{
				log.Error("stop window", exception);
			}
        }

        /// <summary>
        /// Each call advances the heat map one step: Stopped starts a 10 s acquisition after
        /// turning off the effect, bubbles and colours and hiding the pointers; Acquisition ends
        /// early and draws; Display clears back to Stopped.
        /// </summary>
        private void ToggleHeatMap(Object sender, RoutedEventArgs e)
        {
            try
            {
                if (HeatMapStep == HeatMapMode.Stopped)
                {
                    // EffectsActivated is cleared directly rather than through DisableEffect, so
                    // the gaze pointers stay hidden for the acquisition.
                    if (EffectObject.Visibility == System.Windows.Visibility.Visible)
                        EffectObject.Visibility = Visibility.Collapsed;
                    EffectsActivated = false;

                    if (BubblesActivated)
                        ToggleBubbles();

                    if (ColorsActivated)
                        ToggleColors();

					GazePointers.Visibility = System.Windows.Visibility.Collapsed;

					HeatMapStep = HeatMapMode.Acquisition;
					// Restart zeroes the stopwatch, so each acquisition gets its own 10 s.
					ChronoHeatMap.Restart();
				}
                else if (HeatMapStep == HeatMapMode.Acquisition)
                    DisplayHeatMap();
                else
                    ClearHeatMap();
            }
			catch (Exception ex)
			{
				log.Error("toggle heatmap", ex);
			}
        }

        /// <summary>
        /// Switches to Display so later ticks no longer call AcquireHeatMap, then scans all 150 000
        /// cells, drawing a rectangle for each non-zero one, and adds the path on GridHeatMap.
        /// </summary>
        private void DisplayHeatMap()
        {
            try
            {
                HeatMapStep = HeatMapMode.Display;

                for (Int32 i = 0; i < HeatMap.GetLength(0); i++)
                {
                    for (Int32 j = 0; j < HeatMap.GetLength(1); j++)
                    {
                        HeatMapPoint(i, j, HeatMap[i, j]);
                    }
                }

                DisplayHeatMapPath();

                ChronoHeatMap.Stop();
            }
            catch (Exception e)
            {
                log.Error("DisplayHeatMap", e);
            }
        }

        /// <summary>
        /// Removes every drawn element, zeroes all counters and the path, and returns to Stopped
        /// with the pointers shown, so the next acquisition starts from an empty map.
        /// </summary>
        private void ClearHeatMap()
        {
            try
            {
                GridHeatMap.Children.Clear();
                HeatMapStep = HeatMapMode.Stopped;

                for (Int32 i = 0; i < HeatMap.GetLength(0); i++)
                {
                    for (Int32 j = 0; j < HeatMap.GetLength(1); j++)
                        HeatMap[i, j] = 0;
                }

				GazePointers.Visibility = System.Windows.Visibility.Visible;

                PathHeatMap.Clear();
                ChronoHeatMap.Stop();
            }
            catch (Exception e)
            {
                log.Error("ClearHeatMap", e);
            }
        }

        /// <summary>
        /// Draws cell (i, j) with count v on GridHeatMap; cells with no samples draw nothing.
        /// </summary>
        private void HeatMapPoint(Int32 i, Int32 j, Int32 v)
        {
            try
            {
                if (v > 0)
                {
                    Rectangle Point = new Rectangle();
                    Point.Style = (Style)this.FindResource("HeatMap");
                    // Cell size on 1920 x 1080 is 3.84 x 3.6; the rectangle starts one unit left
                    // of and above its cell and is 2 wider and taller, so neighbouring cells
                    // overlap.
                    Point.Width = SystemParameters.PrimaryScreenWidth / HeatMap.GetLength(0);
                    Point.Height = SystemParameters.PrimaryScreenHeight / HeatMap.GetLength(1);
                    Point.Margin = new Thickness(i * Point.Width - 1.0, j * Point.Height - 1.0, 0, 0);
                    Point.Width += 2;
                    Point.Height += 2;

                    // Bands by count: above 20 red, 13 to 20 orange, 9 to 12 yellow, 1 to 8 green
                    // at 0.1 opacity per count (0.1 to 0.8). One sample's centre weight of 4 stays
                    // green; red needs repeated samples near the same cell.
                    if (v > 20)
                        Point.Fill = Brushes.Red;
                    else if (v > 12)
                        Point.Fill = Brushes.Orange;
                    else if (v > 8)
                        Point.Fill = Brushes.Yellow;
                    else
                    {
                        Point.Fill = Brushes.Green;
                        Point.Opacity = Math.Min(1, 0.1 * v);
                    }
                    
                    GridHeatMap.Children.Add(Point);
                }
            }
            catch (Exception e)
            {
                log.Error("heat map point", e);
            }
        }

        /// <summary>
        /// Draws each path point as a numbered circle in recording order, starting at 1, and joins
        /// it to the point before; the initial PreviousPoint is never drawn because the first point
        /// gets no segment.
        /// </summary>
        private void DisplayHeatMapPath()
        {
            Int32 No = 0;
            Point2D PreviousPoint = new Point2D();

            foreach (Point2D item in PathHeatMap)
            {
                No++;

                Label Number = new Label();
                Number.Style = (Style)this.FindResource("HeatMapNumber");
                // The centering relies on the HeatMapNumber style giving the label a fixed Width
                // and Height; the HeatMapEllipse style plays the same role for the circle below.
                Number.Margin = new Thickness(item.X - Number.Width / 2.0, item.Y - Number.Height / 2.0, 0, 0);
                Number.Content = No.ToString();
                GridHeatMap.Children.Add(Number);

                Ellipse Point = new Ellipse();
                Point.Style = (Style)this.FindResource("HeatMapEllipse");
                Point.Margin = new Thickness(item.X - Point.Width / 2.0, item.Y - Point.Height / 2.0, 0, 0);
                GridHeatMap.Children.Add(Point);

                if (No > 1)
                {
                    Line Segment = new Line();
                    Segment.Style = (Style)this.FindResource("HeatMapLine");
                    Segment.X1 = PreviousPoint.X;
                    Segment.Y1 = PreviousPoint.Y;
                    Segment.X2 = item.X;
                    Segment.Y2 = item.Y;
                    GridHeatMap.Children.Add(Segment);
                }

                PreviousPoint = item;
            }
        }

        /// <summary>
        /// Shows the ribbon by opacity rather than visibility; at opacity 0 it stays in layout and
        /// can still receive input, so RibonOff can hide it without removing it.
        /// </summary>
        private void RibonOn(Object sender, RoutedEventArgs e)
        {
            Ribbon.Opacity = 1;
        }

        private void RibonOff(Object sender, RoutedEventArgs e)
        {
            Ribbon.Opacity = 0;
        }
    }
}
