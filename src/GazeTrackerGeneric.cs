using System;
using System.Reflection;
using System.Threading;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Tracker for MyGaze and any other device whose SDK is not here. ITU's UDP feed already serves
    /// trackers that can send datagrams, so this one reads what every other tracker offers: the
    /// mouse cursor it drives through its own mouse emulation. The cursor is polled every 20 ms on
    /// a thread of its own and handed to GazeTracker as the gaze of both eyes; a cursor that stays
    /// still repeats the same point, which GazeTracker reads as lost eyes or a blink.
    /// </summary>
    internal class GazeTrackerGeneric
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const int PollInterval = 20;

        /// <summary>
        /// Static, so a new instance resets it. It is checked only between polls, so a Close followed
        /// at once by a new instance can leave the older thread polling too.
        /// </summary>
        private static bool StopThread;

        public GazeTrackerGeneric()
        {
            try
            {
                StopThread = false;
                Thread thread = new Thread(GazeThreadLoop);
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception ex)
            {
                log.Error("generic", ex);
            }
        }

        public void Close()
        {
            StopThread = true;
        }

        private static void GazeThreadLoop()
        {
            try
            {
                while (!StopThread)
                {
                    GazeMeasure m = new GazeMeasure();
                    m.Gaze.Left = ScreenPositionning.MousePosition();
                    m.Gaze.Right = m.Gaze.Left;
                    GazeTracker.SetGazePoint(m);
                    Thread.Sleep(PollInterval);
                }
            }
            catch (Exception ex)
            {
                log.Error("thread loop", ex);
            }
        }
    }
}
