using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Automatic calibration during dwell selection by eyes (UserSettings.AutoCalibration). While a
    /// cell is dwelled on, each eye's valid raw gaze is buffered. When the dwell completes, each
    /// buffer becomes one GazeCollection aimed at the cell centre, and a steady one moves that eye's
    /// calibration by one gradient step over its newest valid collections. The collections last for
    /// the session only: nothing in the program reads them from a file, and GazeTrackerCalibration
    /// saves the calibration itself.
    /// </summary>
    internal static class GazeIntelligent
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A gradient step uses at most this many newest valid collections, as many as
        /// CalibrationUI draws.
        /// </summary>
        private const int GradientRows = 50;

        private static readonly List<GazeCollection> CollectionLeft = new List<GazeCollection>();
        private static readonly List<GazeCollection> CollectionRight = new List<GazeCollection>();
        private static readonly List<Point2D> SampleLeft = new List<Point2D>();
        private static readonly List<Point2D> SampleRight = new List<Point2D>();

        /// <summary>
        /// Set once the current dwell is complete, so the later ticks of the same dwell neither
        /// buffer nor complete again. ClearSample starts the next dwell.
        /// </summary>
        private static bool Completed;

        private static long SessionId;
        private static DateTime SessionTime = DateTime.Now;

        /// <summary>
        /// Starts a new session for the current user: the previous user's collections are dropped.
        /// </summary>
        public static void Load()
        {
            try
            {
                Reset();
                SessionTime = DateTime.Now;
                SessionId = GazeSettings.Global.SessionId;
            }
            catch (Exception ex)
            {
                log.Error("load", ex);
            }
        }

        public static void Reset()
        {
            CollectionLeft.Clear();
            CollectionRight.Clear();
            ClearSample();
        }

        /// <summary>
        /// Oldest first.
        /// </summary>
        public static List<GazeCollection> GetCollectionLeft()
        {
            return CollectionLeft;
        }

        public static List<GazeCollection> GetCollectionRight()
        {
            return CollectionRight;
        }

        public static void ClearSample()
        {
            SampleLeft.Clear();
            SampleRight.Clear();
            Completed = false;
        }

        public static void AddSample()
        {
            try
            {
                AddSample(GazeTracker.GetGazeRawLeft(), GazeTracker.GetGazeRawRight());
            }
            catch (Exception ex)
            {
                log.Error("add sample", ex);
            }
        }

        internal static void AddSample(Point2D left, Point2D right)
        {
            if (Completed) return;
            if (left.IsValid()) SampleLeft.Add(left);
            if (right.IsValid()) SampleRight.Add(right);
        }

        /// <summary>
        /// Acts once per dwell. center is the cell centre and range the cell's smaller side, both
        /// in pixels.
        /// </summary>
        public static void CompleteSample(Point2D center, int range)
        {
            try
            {
                if (Completed) return;
                Completed = true;
                bool left = Complete(SampleLeft, center, range, CollectionLeft);
                bool right = Complete(SampleRight, center, range, CollectionRight);
                SampleLeft.Clear();
                SampleRight.Clear();
                if (left) GazeTrackerCalibration.GradientLeft(Rows(CollectionLeft));
                if (right) GazeTrackerCalibration.GradientRight(Rows(CollectionRight));
            }
            catch (Exception ex)
            {
                log.Error("complete sample", ex);
            }
        }

        /// <summary>
        /// Appends the buffer's mean and standard deviation (root mean square distance to the
        /// mean) as a collection, valid when the deviation is at most half the range. Returns
        /// whether a valid collection was added; an empty buffer adds nothing.
        /// </summary>
        private static bool Complete(List<Point2D> samples, Point2D center, int range, List<GazeCollection> collection)
        {
            if (samples.Count == 0) return false;
            Point2D mean = new Point2D();
            foreach (Point2D p in samples) mean += p;
            mean /= samples.Count;
            double variance = 0;
            foreach (Point2D p in samples) variance += (p.X - mean.X) * (p.X - mean.X) + (p.Y - mean.Y) * (p.Y - mean.Y);
            variance /= samples.Count;

            GazeCollection c = new GazeCollection();
            c.SessionId = SessionId;
            c.SessionTime = SessionTime;
            c.Target = center;
            c.Range = range;
            c.Sample.RawEye = mean;
            c.Sample.StD = (int)Math.Round(Math.Sqrt(variance));
            c.Validity = range > 0 && c.Sample.StD <= range / 2.0;
            collection.Add(c);
            return c.Validity;
        }

        /// <summary>
        /// Rows [Target.X, Target.Y, Raw.X, Raw.Y] as GazeTrackerCalibration expects them.
        /// </summary>
        private static double[,] Rows(List<GazeCollection> collection)
        {
            List<GazeCollection> valid = new List<GazeCollection>();
            foreach (GazeCollection c in collection)
                if (c.Validity) valid.Add(c);
            if (valid.Count > GradientRows) valid.RemoveRange(0, valid.Count - GradientRows);
            double[,] rows = new double[valid.Count, 4];
            for (int i = 0; i < valid.Count; i++)
            {
                rows[i, 0] = valid[i].Target.X;
                rows[i, 1] = valid[i].Target.Y;
                rows[i, 2] = valid[i].Sample.RawEye.X;
                rows[i, 3] = valid[i].Sample.RawEye.Y;
            }
            return rows;
        }
    }
}
