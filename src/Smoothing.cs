using System;
using System.Collections.Generic;
using System.Diagnostics;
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
        private static readonly Queue<KeyValuePair<long, GazeMeasure.GazeData>> History = new Queue<KeyValuePair<long, GazeMeasure.GazeData>>();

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
            History.Enqueue(new KeyValuePair<long, GazeMeasure.GazeData>(now, m.Gaze));
            while (History.Count > 1 && History.Peek().Key <= now - window) History.Dequeue();

            Point2D left = new Point2D();
            Point2D right = new Point2D();
            int nLeft = 0;
            int nRight = 0;
            foreach (KeyValuePair<long, GazeMeasure.GazeData> h in History)
            {
                if (h.Value.Left.IsValid()) { left += h.Value.Left; nLeft++; }
                if (h.Value.Right.IsValid()) { right += h.Value.Right; nRight++; }
            }
            if (m.Gaze.Left.IsValid()) m.Gaze.Left = left / nLeft;
            if (m.Gaze.Right.IsValid()) m.Gaze.Right = right / nRight;
        }
    }
}
