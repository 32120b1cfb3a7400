/*
 * Pairs a corrected and a raw eye point with an integer StD. It offers a copy and two operators
 * that combine the points of two samples through Point2D's own + and * operators.
 */
using System.Windows;

namespace GazeSpeaker
{
    class GazeSample
    {
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public Point2D CorrectedEye;
        public Point2D RawEye;
        public int StD;

        public GazeSample()
        {
            CorrectedEye = new Point2D();
            RawEye = new Point2D();
            StD = 0;
        }

        /// <summary>
        /// Assigns the point fields directly. Whether the copy shares them with the original
        /// depends on whether Point2D is a class or a struct.
        /// </summary>
        public GazeSample Copy()
        {
            GazeSample sample = new GazeSample();
            sample.CorrectedEye = this.CorrectedEye;
            sample.RawEye = this.RawEye;
            sample.StD = this.StD;
            return sample;
        }

        /// <summary>
        /// StD is not carried over from either operand, so the sum keeps the constructor's zero.
        /// </summary>
        public static GazeSample operator + (GazeSample s1, GazeSample s2)
        {
            GazeSample sample = new GazeSample();
            sample.CorrectedEye = s1.CorrectedEye + s2.CorrectedEye;
            sample.RawEye = s1.RawEye + s2.RawEye;
            return sample;
        }
        
        /// <summary>
        /// As with +, StD is left at zero rather than combined.
        /// </summary>
        public static GazeSample operator * (GazeSample s1, GazeSample s2)
        {
            GazeSample sample = new GazeSample();
            sample.CorrectedEye = s1.CorrectedEye * s2.CorrectedEye;
            sample.RawEye = s1.RawEye * s2.RawEye;
            return sample;
        }
    }
}
