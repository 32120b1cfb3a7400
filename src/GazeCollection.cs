/*
 * Holds one gaze collection record with session identity and times, a target point, a gaze sample,
 * and integer and validity fields. The constructor sets zeros, new empty points, both times to the
 * current local time and Validity to true.
 */
using System;
using System.Windows;

namespace GazeSpeaker
{
    class GazeCollection
    {
        public long SessionId;
        public DateTime SessionTime;
        public DateTime CollectionTime;
        public Point2D Target;
        public GazeSample Sample;
        public int Range;
        public int Q;
        public int T;
        public bool Validity;

        public GazeCollection()
        {
            SessionId = 0;
            SessionTime = DateTime.Now;
            CollectionTime = DateTime.Now;
            Target = new Point2D();
            Sample = new GazeSample();
            Range = 0;
            Q = 0;
            T = 0;
            Validity = true;
        }
    }
}
