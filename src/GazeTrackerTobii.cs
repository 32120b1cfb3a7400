/*
 * Connects to the first local Tobii eye tracker through Stream Engine on a background thread and
 * feeds its gaze and eye-position samples into GazeTracker. The constructor starts the thread. The
 * thread creates the API and device handles, subscribes two callbacks, and pumps them until Close
 * sets the stop flag or a call fails. It then unsubscribes and destroys the handles. Both
 * callbacks run on that thread, convert normalized coordinates, pass the measure through Smoothing
 * and store it with GazeTracker.SetGazePoint. The thread and flag are static, so every instance
 * shares them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using log4net;
using Tobii.StreamEngine;

namespace GazeSpeaker
{
    internal class GazeTrackerTobii
    {
        private static readonly ILog log;

        /// <summary>
        /// A new instance starts another thread and replaces this reference, but all threads read
        /// the same StopThread.
        /// </summary>
        private static Thread GazeThread;
        private static bool StopThread;
        /// <summary>
        /// Holds the status of the most recent Stream Engine call; the pump loop tests it to decide
        /// whether to keep running.
        /// </summary>
        private static tobii_error_t tobiiResult;

        static GazeTrackerTobii()
        {
            GazeTrackerTobii.log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        }

        public GazeTrackerTobii()
        {
            try
            {
                GazeTrackerTobii.StopThread = false;
                GazeTrackerTobii.GazeThread = new Thread(new ThreadStart(this.GazeThreadLoop));
                GazeTrackerTobii.GazeThread.Start();
            }
            catch (Exception exception)
            {
                GazeTrackerTobii.log.Error("ITU", exception);
            }
        }

        /// <summary>
        /// Only raises the flag; the worker sees it after its current wait returns, so teardown
        /// finishes asynchronously and Close does not wait for it.
        /// </summary>
        public void Close()
        {
            GazeTrackerTobii.StopThread = true;
        }

        private void GazeThreadLoop()
        {
            try
            {
                IntPtr hApi;
                GazeTrackerTobii.tobiiResult = Interop.tobii_api_create(out hApi, null);

                List<string> deviceUrls;
                GazeTrackerTobii.tobiiResult = Interop.tobii_enumerate_local_device_urls(hApi, out deviceUrls);
                // With no tracker attached, the API handle is released and the thread ends without
                // subscribing to anything.
                if (deviceUrls.Count == 0)
                {
                    Console.WriteLine("Error: No device found");
                    GazeTrackerTobii.tobiiResult = Interop.tobii_api_destroy(hApi);
                    return;
                }
                
                IntPtr hDevice;
                // Only the first enumerated device URL is used, even when several trackers are
                // present.
                GazeTrackerTobii.tobiiResult = Interop.tobii_device_create(hApi, deviceUrls[0], Interop.tobii_field_of_use_t.TOBII_FIELD_OF_USE_INTERACTIVE, out hDevice);
                GazeTrackerTobii.tobiiResult = Interop.tobii_gaze_point_subscribe(hDevice, OnGazePoint, 0);
                GazeTrackerTobii.tobiiResult = Interop.tobii_eye_position_normalized_subscribe(hDevice, OnEyePosition, 0);

                while (!GazeTrackerTobii.StopThread)
                {
                    var apiVector = new IntPtr[] { hDevice };

                    // The loop blocks here until the device has data, then dispatches OnGazePoint
                    // and OnEyePosition on this thread; StopThread is only checked between waits.
                    // A failed or lost device ends the loop, which then tears down.
                    GazeTrackerTobii.tobiiResult = Interop.tobii_wait_for_callbacks(apiVector);
                    if (GazeTrackerTobii.tobiiResult != tobii_error_t.TOBII_ERROR_NO_ERROR && GazeTrackerTobii.tobiiResult != tobii_error_t.TOBII_ERROR_TIMED_OUT) break;
                    GazeTrackerTobii.tobiiResult = Interop.tobii_device_process_callbacks(hDevice);
                    if (GazeTrackerTobii.tobiiResult != tobii_error_t.TOBII_ERROR_NO_ERROR) break;
                }

                // Teardown runs in reverse order of setup: subscriptions first, then the device,
                // then the API handle that owns it.
                GazeTrackerTobii.tobiiResult = Interop.tobii_gaze_point_unsubscribe(hDevice);
                GazeTrackerTobii.tobiiResult = Interop.tobii_eye_position_normalized_unsubscribe(hDevice);

                GazeTrackerTobii.tobiiResult = Interop.tobii_device_destroy(hDevice);
                GazeTrackerTobii.tobiiResult = Interop.tobii_api_destroy(hApi);
            }
            catch (Exception exception)
            {
                GazeTrackerTobii.log.Error("thread loop", exception);
            }
        }

        static void OnGazePoint(ref tobii_gaze_point_t gazePoint, IntPtr userData)
        {
            // Invalid samples are dropped, leaving the stored gaze point unchanged.
            if (gazePoint.validity == tobii_validity_t.TOBII_VALIDITY_VALID)
            {
                GazeMeasure gazeMeasure = GazeTracker.GetGazeRawMeasure();
                // The single normalized point is scaled by the primary screen size and written to
                // both eyes; for example x = 0.5 on a 1920-wide screen gives 960.
                gazeMeasure.Gaze.Right.X = gazePoint.position.x * SystemParameters.PrimaryScreenWidth;
                gazeMeasure.Gaze.Right.Y = gazePoint.position.y * SystemParameters.PrimaryScreenHeight;
                gazeMeasure.Gaze.Left.X = gazePoint.position.x * SystemParameters.PrimaryScreenWidth;
                gazeMeasure.Gaze.Left.Y = gazePoint.position.y * SystemParameters.PrimaryScreenHeight;

                Smoothing.MeasureSmoothing(ref gazeMeasure);

                GazeTracker.SetGazePoint(gazeMeasure);
            }
        }

        static void OnEyePosition(ref tobii_eye_position_normalized_t eye_position, IntPtr user_data)
        {
            GazeMeasure gazeMeasure = GazeTracker.GetGazeRawMeasure();

            // The valid counter averages depth over the eyes that were seen; left z 0.6 and right
            // z 0.4 give Z = 0.5. An eye with invalid data keeps its previous X and Y.
            int valid = 0;
            gazeMeasure.Z = 0;

            if (eye_position.left_validity == tobii_validity_t.TOBII_VALIDITY_VALID)
            {
                // Subtracting from 1 flips the horizontal axis, so a normalized x of 0.3 is stored
                // as 0.7.
                gazeMeasure.Eye.Left.X = 1.0f - eye_position.left.x;
                gazeMeasure.Eye.Left.Y = eye_position.left.y;
                gazeMeasure.Z += eye_position.left.z;
                valid++;
            }

            if (eye_position.right_validity == tobii_validity_t.TOBII_VALIDITY_VALID)
            {
                gazeMeasure.Eye.Right.X = 1.0f - eye_position.right.x;
                gazeMeasure.Eye.Right.Y = eye_position.right.y;
                gazeMeasure.Z += eye_position.right.z;
                valid++;
            }

            gazeMeasure.Z /= valid;

            // The measure is smoothed and stored only when at least one eye was valid.
            if (valid > 0)
            {
                Smoothing.MeasureSmoothing(ref gazeMeasure);
                GazeTracker.SetGazePoint(gazeMeasure);
            }
        }
    }
}
