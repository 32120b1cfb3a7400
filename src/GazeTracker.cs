/*
 * Receives gaze samples from whichever eye tracker is selected in settings and turns them into
 * clamped screen points, an activity flag, per-eye blink flags and, in Alternating mode, a vote on
 * which eye leads. In EyeTracker input mode the static constructor reads the screen size and calls
 * Load, which creates the tracker, starts the monitor timers and loads calibration. Trackers push
 * samples through SetGazePoint, which updates LastMeasure and the per-eye stopwatches. A 50 ms
 * timer turns those stopwatches into the active flag and blink windows, and a 500 ms timer runs
 * the alternating vote. Getters map LastMeasure through GazeTrackerCalibration and clamp the
 * result to the screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Holds the latest gaze sample in LastMeasure and derives from it whether tracking is active, blinks
    /// per eye, and, in Alternating mode, which eye currently leads. All state is static and shared
    /// by every caller.
    /// </summary>
    public static class GazeTracker
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each new sample sets this true, and TrackingMonitor recomputes it every 50 ms from
        /// Chrono, so it goes false once 200 ms pass without any coordinate change.
        /// </summary>
        private static bool IsActivated = false;
        /// <summary>
        /// The primary screen size is read once in the static constructor and used only by InRange;
        /// IsInRange reads the current screen size on each call instead.
        /// </summary>
        private static int xMax;
        private static int yMax;
        /// <summary>
        /// Chrono times since any coordinate changed, and ChronoLeft and ChronoRight time since
        /// each eye's point changed. ChronoBlinkLeft and ChronoBlinkRight time a blink window that
        /// opens once an eye has stayed still longer than BlinkingSpeedMin.
        /// </summary>
        private static Stopwatch Chrono = new Stopwatch();
        private static Stopwatch ChronoLeft = new Stopwatch();
        private static Stopwatch ChronoRight = new Stopwatch();
        private static Stopwatch ChronoBlinkLeft = new Stopwatch();
        private static Stopwatch ChronoBlinkRight = new Stopwatch();
        /// <summary>
        /// A blink flag turns true when its eye moves again within BlinkingSpeedMax of its blink
        /// window opening, and stays true until ResetBlinking.
        /// </summary>
        private static bool _IsBlinkingLeft = false;
        private static bool _IsBlinkingRight = false;

        public static int LastReceivedDelay = 0;

        public static GazeMeasure LastMeasure;
        private static GazeMeasure G0;

        /// <summary>
        /// Values match the integer stored in GazeSettings.Global.TrackingSystem; Load and Restart
        /// accept only 0 through 4.
        /// </summary>
        private enum TrackingSystem : int
        {
            ITU = 0,
            TET = 1,
            Tobii = 2,
            MyGaze = 3,
            Generic = 4
        }
        /// <summary>
        /// Compared with GazeSettings.User.TrackingEyeMethod to choose which eye drives pointing
        /// and blink detection.
        /// </summary>
        public enum TrackingMethod : int
        {
            Left = 0,
            Right, 
            Both,
            Alternating
        }
        /// <summary>
        /// Holds the result of the Alternating vote; Both and Empty make
        /// GazePointCalibratedAlternating fall back to the averaged point.
        /// </summary>
        public enum AlertnatingEye : int
        {
            Left = 0, 
            Right,
            Both,
            Empty
        }
        private static TrackingSystem _system;

        /// <summary>
        /// Restart creates only the field matching _system; MyGaze settings create Generic, and
        /// Close closes Generic for both MyGaze and Generic.
        /// </summary>
        private static GazeTrackerITU ITU;
        private static GazeTrackerTET TET;
        private static GazeTrackerTET MyGaze;
        private static GazeTrackerTobii Tobii;
        private static GazeTrackerGeneric Generic;

        /// <summary>
        /// A sliding window of per-tick eye readings, capped by AlternatingEyeSpeed, that
        /// TrackingAlternating votes over; _alternatingEye starts as Empty.
        /// </summary>
        private static Queue<AlertnatingEye> _queue = new Queue<AlertnatingEye>();
        private static AlertnatingEye _alternatingEye = AlertnatingEye.Empty;

        /// <summary>
        /// Counts alternating ticks, so the leading eye is written to the user's log once every
        /// AlternatingEyeSpeed + 1 ticks.
        /// </summary>
        private static int _counterLog = 0;

        static GazeTracker()
        {
            // Outside EyeTracker input mode nothing is set up and LastMeasure stays null, so members that
            // read LastMeasure must only be used in that mode.
            if(GazeSettings.Global.InputMode != GazeSettings.SettingInputMode.EyeTracker) return;
            xMax = (int)SystemParameters.PrimaryScreenWidth;
            yMax = (int)SystemParameters.PrimaryScreenHeight;
            // LastMeasure starts as an empty GazeMeasure, so SetGazePoint has a previous sample to
            // compare against before the first real one arrives.
            LastMeasure = new GazeMeasure(); G0 = new GazeMeasure(); Load();
        }

        public static void Load()
        {
            try
            {
                // Outside EyeTracker input mode (LastMeasure is null) or ITU..Generic it returns early: no
                // tracker is created, no monitor timer runs and calibration is not loaded.
                if (GazeSettings.Global.InputMode != GazeSettings.SettingInputMode.EyeTracker) return;
                if (GazeSettings.Global.TrackingSystem < (int)TrackingSystem.ITU || GazeSettings.Global.TrackingSystem > (int)TrackingSystem.Generic) return;
                // The order matters: the tracker exists before the timers start the chronos, and
                // calibration loads last. An exception in any step shows the init error and skips
                // the steps after it.
                Restart();
                LaunchTrackingMonitor();
                GazeTrackerCalibration.Load();
            }
            catch(Exception ex)
            {
                // Besides logging, any exception here shows a localized error message to the user.
                ErrorMessages.Error(Localization.Strings.ErrorTrackerInit, "");
                log.Error("load",ex);
            }
        }



        /// <summary>
        /// Closes only the tracker picked by the last Restart; exceptions are logged and not
        /// rethrown.
        /// </summary>
        public static void Close()
        {
            try
            {
                if (_system==TrackingSystem.TET) TET.Close();
                else if (_system == TrackingSystem.ITU) ITU.Close();
                else if (_system == TrackingSystem.Tobii) Tobii.Close();
                else if (_system == TrackingSystem.MyGaze || _system == TrackingSystem.Generic) Generic.Close();
            }
            catch(Exception ex)
            {
                log.Error("close",ex);
            }
        }

        public static void Stop()
        {
            try
            {
                if (_system == TrackingSystem.TET) { }
                else if (_system == TrackingSystem.Tobii) { }
            }
            catch(Exception ex)
            {
                log.Error("stop",ex);
            }
        }

        public static void Restart()
        {
            try
            {
                // Starts the tracker now chosen; the monitor and calibration from Load keep
                // running.
                if (GazeSettings.Global.TrackingSystem < (int)TrackingSystem.ITU || GazeSettings.Global.TrackingSystem > (int)TrackingSystem.Generic) return;
                // The cast comes after the range check, so _system always holds a defined
                // TrackingSystem value.
                _system = (TrackingSystem)GazeSettings.Global.TrackingSystem;
                if (_system == TrackingSystem.ITU) ITU = new GazeTrackerITU();
                else if (_system == TrackingSystem.TET) TET = new GazeTrackerTET();
                else if (_system == TrackingSystem.Tobii) Tobii = new GazeTrackerTobii();
                else if (_system == TrackingSystem.MyGaze || _system == TrackingSystem.Generic) Generic = new GazeTrackerGeneric();
            }
            catch(Exception ex)
            {
                log.Error("restart",ex);
            }
        }








        /// <summary>
        /// The value reflects the last SetGazePoint call or TrackingMonitor tick, so it can lag by
        /// up to one 50 ms tick.
        /// </summary>
        public static bool GazeTrackingActivated()
        {
            return IsActivated;
        }



        /// <summary>
        /// A sample counts as new only if some coordinate differs from LastMeasure. Identical repeats do not
        /// restart Chrono, so a frozen tracker reads as inactive after 200 ms.
        /// </summary>
        public static void SetGazePoint(GazeMeasure g)
        {
            try
            {
                // The left eye moved, so an open blink window shorter than BlinkingSpeedMax counts
                // as a blink. Example with BlinkingSpeedMin 100 and BlinkingSpeedMax 400: the
                // monitor opens the window after more than 100 ms still, and movement 250 ms later
                // sets the flag because 250 < 400; movement 600 ms later flags nothing.
                if(Math.Abs(LastMeasure.Gaze.Left.X - g.Gaze.Left.X)>0 || Math.Abs(LastMeasure.Gaze.Left.Y - g.Gaze.Left.Y) > 0)
                {
                    if (ChronoBlinkLeft.IsRunning)
                    {
                        if(ChronoBlinkLeft.ElapsedMilliseconds < GazeSettings.User.BlinkingSpeedMax)
                        {
                            ChronoBlinkLeft.Stop();
                            _IsBlinkingLeft = true;
                        }
                    }
                    // Restarting ChronoLeft lets the monitor open a fresh blink window the next
                    // time the eye stays still.
                    ChronoLeft.Restart();
                }
                // The right eye follows the same rules with its own chronos and flag.
                if(Math.Abs(LastMeasure.Gaze.Right.X - g.Gaze.Right.X)>0 || Math.Abs(LastMeasure.Gaze.Right.Y - g.Gaze.Right.Y) > 0)
                {
                    if (ChronoBlinkRight.IsRunning)
                    {
                        if (ChronoBlinkRight.ElapsedMilliseconds < GazeSettings.User.BlinkingSpeedMax)
                        {
                            ChronoBlinkRight.Stop();
                            _IsBlinkingRight = true;
                        }
                    }
                    ChronoRight.Restart();
                }
                // LastMeasure changes only here, so the per-eye checks above always compare
                // against the last distinct sample.
                if (Math.Abs(LastMeasure.Gaze.Left.X - g.Gaze.Left.X) > 0 || Math.Abs(LastMeasure.Gaze.Left.Y - g.Gaze.Left.Y) > 0 || Math.Abs(LastMeasure.Gaze.Right.X - g.Gaze.Right.X) > 0 || Math.Abs(LastMeasure.Gaze.Right.Y - g.Gaze.Right.Y) > 0)
                {
                    Chrono.Restart();
                    IsActivated = true;
                    LastMeasure = g.Copy();
                }

            }
            catch (Exception ex)
            {
                log.Error("set gaze point", ex);
            }
        }

        /// <summary>
        /// The raw getters return LastMeasure values without calibration or clamping.
        /// </summary>
        public static GazeMeasure GetGazeRawMeasure()
        {
            return LastMeasure.Copy();
        }

        public static Point2D GetGazeRawLeft()
        {
            return LastMeasure.Gaze.Left;
        }

        public static Point2D GetGazeRawRight()
        {
            return LastMeasure.Gaze.Right;
        }

        /// <summary>
        /// Always averages both eyes, whatever TrackingEyeMethod is set to. On an exception m keeps
        /// its default value and InRange clamps it.
        /// </summary>
        public static Point2D GetGazePoint()
        {
            Point2D m = new Point2D();
            try
            {
                m = GazePointCalibratedCenter(LastMeasure.Gaze.Left.X, LastMeasure.Gaze.Left.Y, LastMeasure.Gaze.Right.X, LastMeasure.Gaze.Right.Y);
            }
            catch (Exception ex)
            {
                log.Error("get gaze point", ex);
            }
            return InRange(m);
        }

        public static Point2D GetGazePointCorrected()
        {
            Point2D m = new Point2D();
            try
            {
                // Both, or any value outside the enum, falls through to the averaged point.
                if (GazeSettings.User.TrackingEyeMethod == (int)TrackingMethod.Right) m = GazePointCalibratedRight(LastMeasure.Gaze.Right.X, LastMeasure.Gaze.Right.Y);
                else if (GazeSettings.User.TrackingEyeMethod == (int)TrackingMethod.Left) m = GazePointCalibratedLeft(LastMeasure.Gaze.Left.X, LastMeasure.Gaze.Left.Y);
                else if (GazeSettings.User.TrackingEyeMethod == (int)TrackingMethod.Alternating) m = GazePointCalibratedAlternating(LastMeasure.Gaze.Left.X, LastMeasure.Gaze.Left.Y, LastMeasure.Gaze.Right.X, LastMeasure.Gaze.Right.Y);
                else m = GazePointCalibratedCenter(LastMeasure.Gaze.Left.X, LastMeasure.Gaze.Left.Y, LastMeasure.Gaze.Right.X, LastMeasure.Gaze.Right.Y);
            }
            catch (Exception ex)
            {
                log.Error("get gazepoint corrected", ex);
            }
            return InRange(m);
        }


        public static bool IsBlinking()
        {
            // Both and Alternating report a blink from either eye, and an unknown method returns
            // false. The flags stay set until ResetBlinking.
            if (GazeSettings.User.TrackingEyeMethod == (int)TrackingMethod.Both) return _IsBlinkingLeft || _IsBlinkingRight;
            else if (GazeSettings.User.TrackingEyeMethod == (int)TrackingMethod.Alternating) return _IsBlinkingLeft || _IsBlinkingRight;
            else if (GazeSettings.User.TrackingEyeMethod == (int)TrackingMethod.Left) return _IsBlinkingLeft;
            else if (GazeSettings.User.TrackingEyeMethod == (int)TrackingMethod.Right) return _IsBlinkingRight;
            else return false;
        }

        public static bool IsBlinkingLeft()
        {
            return _IsBlinkingLeft;
        }

        public static bool IsBlinkingRight()
        {
            return _IsBlinkingRight;
        }

        /// <summary>
        /// Callers clear the flags after acting on a blink; otherwise IsBlinking keeps returning
        /// true.
        /// </summary>
        public static void ResetBlinking()
        {
            _IsBlinkingLeft = false; _IsBlinkingRight = false;
        }

        public static bool IsLeftEyeActive()
        {
            // Outside Alternating mode both eyes always count as active. In Alternating mode the
            // vote must name this eye or be Both.
            if (GazeSettings.User.TrackingEyeMethod == (int)TrackingMethod.Alternating)
            {
                if (_alternatingEye == AlertnatingEye.Both || _alternatingEye == AlertnatingEye.Left) return true;
                else return false;
            }
            else return true;
        }

        public static bool IsRightEyeActive()
        {
            if (GazeSettings.User.TrackingEyeMethod == (int)TrackingMethod.Alternating)
            {
                if (_alternatingEye == AlertnatingEye.Both || _alternatingEye == AlertnatingEye.Right) return true;
                else return false;
            }
            else return true;
        }

        public static Point2D GetGazePointRight()
        {
            Point2D m = new Point2D();
            try
            {
                m = GazePointCalibratedRight(LastMeasure.Gaze.Right.X, LastMeasure.Gaze.Right.Y);
            }
            catch (Exception ex)
            {
                log.Error("get gaze point right", ex);
            }
            return InRange(m);
        }
        public static Point2D GetGazePointLeft()
        {
            Point2D m = new Point2D();
            try
            {
                m = GazePointCalibratedLeft(LastMeasure.Gaze.Left.X, LastMeasure.Gaze.Left.Y);

            }
            catch (Exception ex)
            {
                
                log.Error("get gaze point left", ex);
            }
            return InRange(m);
        }

        public static Point2D GetEyeRight()
        {
            return LastMeasure.Eye.Right;
        }

        public static Point2D GetEyeLeft()
        {
            return LastMeasure.Eye.Left;
        }

        public static double GetZ()
        {
            return LastMeasure.Z;
        }

        public static Point2D GazePointCalibratedLeft(double x, double y)
        {
            return GazeTrackerCalibration.CalibratedLeft(x, y);
        }


        public static Point2D GazePointCalibratedRight(double x, double y)
        {
            return GazeTrackerCalibration.CalibratedRight(x, y);
        }

        /// <summary>
        /// Uses one eye only when the vote names it and that eye's calibrated point lies on screen;
        /// Both, Empty or an off-screen point gives the average instead.
        /// </summary>
        public static Point2D GazePointCalibratedAlternating(double xl, double yl, double xr, double yr)
        {
            Point2D L = GazeTrackerCalibration.CalibratedLeft(xl, yl);
            Point2D R = GazeTrackerCalibration.CalibratedRight(xr, yr);
            if ((IsInRange(L) && _alternatingEye == AlertnatingEye.Left)) return L;
            else if ((IsInRange(R) && _alternatingEye == AlertnatingEye.Right)) return R;
            else return GazePointCalibratedCenter(xl, yl, xr, yr);
        }

        /// <summary>
        /// The bounds are strict, so a point at x = 0 or exactly at the screen width counts as out
        /// of range.
        /// </summary>
        private static bool IsInRange(Point2D M)
        {
            if (M.X > 0 && M.X < SystemParameters.PrimaryScreenWidth) {
                if (M.Y > 0 && M.Y < SystemParameters.PrimaryScreenHeight) return true;
                else return false;
            } else return false;
        }

        public static Point2D GazePointCalibratedCenter(double xL, double yL, double xR, double yR)
        {
            Point2D xyProcessed = new Point2D();
            try
            {
                var left = GazePointCalibratedLeft(xL, yL);
                var right = GazePointCalibratedRight(xR, yR);
                // Validity is checked on the raw LastMeasure points, not on the arguments. One invalid eye
                // yields the other eye's calibrated point unaveraged.
                if (!GetGazeRawLeft().IsValid()) return right;
                if (!GetGazeRawRight().IsValid()) return left;
                // Example: left (100, 200) and right (140, 220) average to (120, 210).
                xyProcessed.X = (left.X + right.X) / 2.0;
                xyProcessed.Y = (left.Y + right.Y) / 2.0;
            }
            catch (Exception ex)
            {

                log.Error("gazepoint calibrated center", ex);
            }
            // On an exception the default Point2D is returned.
            return xyProcessed;
        }

        private static Point2D InRange(Point2D M)
        {
            var R = M;
            // Each axis is clamped to 1..xMax and 1..yMax; on a 1920-wide screen x = 0 becomes 1
            // and x = 2000 becomes 1920.
            if (M.X < 1) R.X = 1; else if (M.X > xMax) R.X = xMax;
            if (M.Y < 1) R.Y = 1; else if (M.Y > yMax) R.Y = yMax;
            return R;
        }







        private static void LaunchTrackingMonitor()
        {
            {
                try
                {
                    // The chronos start here so TrackingMonitor sees elapsed time even before the
                    // first sample; with no samples at all, IsActivated turns false after 200 ms.
                    Chrono.Start();
                    ChronoLeft.Start();
                    ChronoRight.Start();
                    // DispatcherTimer ticks run on the dispatcher of the thread that calls Load.
                    var timer = new DispatcherTimer();
                    timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                    timer.Tick += TrackingMonitor;
                    timer.Start();

                    // The vote timer starts only if Alternating is the selected method when this
                    // runs; selecting Alternating afterwards leaves _alternatingEye at Empty.
                    if (GazeSettings.User.TrackingEyeMethod == (int)TrackingMethod.Alternating)
                    {
                        var alternatingTimer = new DispatcherTimer();
                        alternatingTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                        alternatingTimer.Tick += TrackingAlternating;
                        alternatingTimer.Start();
                    }
                }
                catch(Exception ex)
                {
                    log.Error("launch tracking monitor", ex);
                }
            }
        }

        private static void TrackingMonitor(object sender, EventArgs e)
        {
            if (Chrono.ElapsedMilliseconds > 200) IsActivated = false;
            else IsActivated = true;
            // An eye still for more than BlinkingSpeedMin opens its blink window. Reset leaves
            // ChronoLeft stopped at zero, so the window opens only once per still spell until
            // SetGazePoint restarts it. The measured blink time therefore excludes that first
            // BlinkingSpeedMin and can be up to one tick late.
            if (ChronoLeft.ElapsedMilliseconds > GazeSettings.User.BlinkingSpeedMin)
            {
                ChronoLeft.Reset(); ChronoBlinkLeft.Restart();
            }
            if (ChronoRight.ElapsedMilliseconds > GazeSettings.User.BlinkingSpeedMin)
            {
                ChronoRight.Reset(); ChronoBlinkRight.Restart();
            }
        }

        public static AlertnatingEye GetAlternatingEye()
        {
            return _alternatingEye;
        }

        /// <summary>
        /// Every 500 ms this classifies the raw, uncalibrated points by IsInRange, adds one reading
        /// to the window and votes.
        /// </summary>
        private static void TrackingAlternating(object sender, EventArgs e)
        {
            try
            {
                bool L = IsInRange(LastMeasure.Gaze.Left);
                bool R = IsInRange(LastMeasure.Gaze.Right);
                if (L && R) _queue.Enqueue(AlertnatingEye.Both);
                else if (L) _queue.Enqueue(AlertnatingEye.Left);
                else if (R) _queue.Enqueue(AlertnatingEye.Right);
                else _queue.Enqueue(AlertnatingEye.Empty);
                // Removes one reading per tick once the window is longer than AlternatingEyeSpeed.
                if (_queue.Count > GazeSettings.User.AlternatingEyeSpeed) _queue.Dequeue();
                int l = 0;
                int r = 0;
                int b = 0;
                int e0 = 0;
                foreach (AlertnatingEye m in _queue)
                {
                    if (m == AlertnatingEye.Left) l += 1;
                    else if (m == AlertnatingEye.Right) r += 1;
                    else if (m == AlertnatingEye.Both) b += 1;
                    else e0 += 1;
                }
                // Both wins on a strict majority using integer division, so 3 of 5 passes as 3 >
                // 2. Otherwise a single eye wins only if it beats both the other eye and Both;
                // beating the other eye but not Both gives Both, and a tie between the eyes gives
                // Empty. Example: l 2, r 1, b 2 fails 2 > 2, then l > r and l <= b, so the vote is
                // Both.
                if (b > _queue.Count / 2) _alternatingEye = AlertnatingEye.Both;
                else
                {
                    if (l > r && l > b) _alternatingEye = AlertnatingEye.Left;
                    else if (l > r && l <= b) _alternatingEye = AlertnatingEye.Both;
                    else if (r > l && r > b) _alternatingEye = AlertnatingEye.Right;
                    else if (r > l && r <= b) _alternatingEye = AlertnatingEye.Both;
                    else _alternatingEye = AlertnatingEye.Empty;
                }
                _counterLog += 1;
                if (_counterLog > GazeSettings.User.AlternatingEyeSpeed)
                {
                    _counterLog = 0;
                    LogAlternatingEye();
                }

            }
            catch(Exception ex)
            {
                log.Error("tracking alternating", ex);
            }
        }

        private static void LogAlternatingEye()
        {
            try
            {
                // Appends to a per-user file named from the Id padded to four digits, so Id 7
                // gives 0007-alternating.log.
                var sw = new StreamWriter(Utilities.DirectoryUserData + GazeSettings.User.Id.ToString("0000") + "-alternating.log", true);
                try
                {
                    var d = DateTime.Now;
                    sw.WriteLine(d.ToLongDateString() + " " + d.ToLongTimeString() + ": " + _alternatingEye.ToString());
                }
                finally
                {
                    // Disposing in finally closes the file even if the write throws.
                    if (sw != null)
                        ((IDisposable)sw).Dispose();
                }
            }
            catch(Exception ex)
            {
                log.Error("log alternating eye", ex);
            }
        }
    }
}
