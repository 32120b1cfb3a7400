/*
 * Holds left and right gaze points, left and right eye points and a Z value. Copy returns a new
 * instance with the same values.
 */
namespace GazeSpeaker
{
	public class GazeMeasure
	{
		public struct EyeData
        {
            public Point2D Left, Right;
        }

        public struct GazeData
        {
            public Point2D Left, Right;
        }

		public GazeData Gaze;
		public EyeData Eye;
		public double Z;
		
		public GazeMeasure Copy()
		{
			GazeMeasure copy = new GazeMeasure();
			copy.Gaze = this.Gaze;
			copy.Eye = this.Eye;
			copy.Z = this.Z;
			return copy;
		}
	}
}
