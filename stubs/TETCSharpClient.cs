// Stand-in for The Eye Tribe tracker client (TETCSharpClient), a device SDK not served by any
// registry. There is no tracker and no tracker server here: Activate finds none and nothing is
// ever pushed to a listener. Only the members GazeSpeaker calls (GazeTrackerTet.cs).
using TETCSharpClient.Data;

namespace TETCSharpClient
{
    public interface IGazeListener
    {
        void OnGazeUpdate(GazeData gazeData);

        void OnCalibrationStateChanged(bool isCalibrated);

        void OnScreenIndexChanged(int screenIndex);
    }

    public class GazeManager
    {
        public enum ApiVersion
        {
            VERSION_1_0
        }

        public enum ClientMode
        {
            Push
        }

        private static readonly GazeManager instance = new GazeManager();

        public static GazeManager Instance
        {
            get { return instance; }
        }

        private GazeManager()
        {
        }

        /// <summary>
        /// No tracker server can be reached, so activation fails and returns false.
        /// </summary>
        public bool Activate(ApiVersion apiVersion, ClientMode mode)
        {
            return false;
        }

        /// <summary>
        /// With no tracker the listener is never called, so it is not kept.
        /// </summary>
        public void AddGazeListener(IGazeListener listener)
        {
        }

        public void Deactivate()
        {
        }
    }
}

namespace TETCSharpClient.Data
{
    public class Point2D
    {
        public double X { get; set; }

        public double Y { get; set; }
    }

    public class Eye
    {
        public Point2D RawCoordinates { get; set; } = new Point2D();

        public Point2D PupilCenterCoordinates { get; set; } = new Point2D();
    }

    public class GazeData
    {
        public Eye LeftEye { get; set; } = new Eye();

        public Eye RightEye { get; set; } = new Eye();
    }
}
