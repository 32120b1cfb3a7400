using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Moving average of the tracker measures over the last UserSettings.TrackingSmoothing
    /// milliseconds (0 or less keeps only the current measure). Each eye's gaze averages only its
    /// valid points, and an invalid gaze point is passed on unchanged, so lost eyes and blinks
    /// still read as a frozen point in GazeTracker. Eye positions and Z are passed on unchanged.
    /// </summary>
    internal static class Smoothing
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static readonly Queue<KeyValuePair<long, GazeMeasure>> History = new Queue<KeyValuePair<long, GazeMeasure>>();

        public static void MeasureSmoothing(ref GazeMeasure m)
        {
            try
            {
                MeasureSmoothing(ref m, Clock.ElapsedMilliseconds, GazeSettings.User.TrackingSmoothing);
            }
            catch (Exception ex)
            {
                log.Error("measure smoothing", ex);
            }
        }

        /// <summary>
        /// Same as above with the clock (ms) and the window (ms) given. Measures at or before
        /// now - window leave the average.
        /// </summary>
        internal static void MeasureSmoothing(ref GazeMeasure m, long now, int window)
        {
            lock (History)
            {
                History.Enqueue(new KeyValuePair<long, GazeMeasure>(now, m.Copy()));
                while (History.Count > 1 && History.Peek().Key <= now - window) History.Dequeue();

                GazeMeasure s = m.Copy();
                if (m.Gaze.Left.IsValid()) s.Gaze.Left = Mean(History.Select(h => h.Value.Gaze.Left));
                if (m.Gaze.Right.IsValid()) s.Gaze.Right = Mean(History.Select(h => h.Value.Gaze.Right));
                m = s;
            }
        }

        private static Point2D Mean(IEnumerable<Point2D> points)
        {
            Point2D sum = new Point2D();
            int n = 0;
            foreach (Point2D p in points.Where(p => p.IsValid()))
            {
                sum += p;
                n++;
            }
            return sum / n;
        }
    }
}
