// Stand-in for the Tobii Stream Engine native library (tobii_stream_engine), a device SDK not
// served by any registry. Completes the binding in src/Tobii/StreamEngine/ACInterop.cs with the
// types it lacks and the Interop functions GazeSpeaker calls (GazeTrackerTobii.cs). No native
// code is loaded and there is no tracker: enumeration finds no device, creating one fails, and
// no callback is ever delivered.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Tobii.StreamEngine
{
    public enum tobii_validity_t
    {
        TOBII_VALIDITY_INVALID = 0,
        TOBII_VALIDITY_VALID = 1
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tobii_gaze_point_t
    {
        public long timestamp_us;
        public tobii_validity_t validity;
        public TobiiVector2 position;
    }

    /// <summary>
    /// Named by tobii_gaze_data_callback_t in ACInterop.cs; nothing subscribes to that stream.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tobii_gaze_data_t
    {
        public long timestamp_tracker_us;
        public long timestamp_system_us;
        public tobii_gaze_data_eye_t left;
        public tobii_gaze_data_eye_t right;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void tobii_gaze_point_callback_t(ref tobii_gaze_point_t gaze_point, IntPtr user_data);

    public static class Interop
    {
        public enum tobii_field_of_use_t
        {
            TOBII_FIELD_OF_USE_INTERACTIVE = 1
        }

        /// <summary>
        /// The log sink is not used (the caller passes null); no native API is made.
        /// </summary>
        public static tobii_error_t tobii_api_create(out IntPtr apiContext, object customLog)
        {
            apiContext = IntPtr.Zero;
            return tobii_error_t.TOBII_ERROR_NO_ERROR;
        }

        public static tobii_error_t tobii_api_destroy(IntPtr apiContext)
        {
            return tobii_error_t.TOBII_ERROR_NO_ERROR;
        }

        /// <summary>
        /// No tracker is attached: the list is always empty.
        /// </summary>
        public static tobii_error_t tobii_enumerate_local_device_urls(IntPtr apiContext, out List<string> urls)
        {
            urls = new List<string>();
            return tobii_error_t.TOBII_ERROR_NO_ERROR;
        }

        /// <summary>
        /// No url names a device that can be reached: fails with a zero handle.
        /// </summary>
        public static tobii_error_t tobii_device_create(IntPtr apiContext, string url, tobii_field_of_use_t fieldOfUse, out IntPtr device)
        {
            device = IntPtr.Zero;
            return tobii_error_t.TOBII_ERROR_CONNECTION_FAILED;
        }

        public static tobii_error_t tobii_device_destroy(IntPtr device)
        {
            return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
        }

        /// <summary>
        /// userData is a number (the caller passes a literal 0); with no device nothing is
        /// subscribed and the callback is not kept.
        /// </summary>
        public static tobii_error_t tobii_gaze_point_subscribe(IntPtr device, tobii_gaze_point_callback_t callback, long userData)
        {
            return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
        }

        public static tobii_error_t tobii_gaze_point_unsubscribe(IntPtr device)
        {
            return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
        }

        public static tobii_error_t tobii_eye_position_normalized_subscribe(IntPtr device, tobii_eye_position_normalized_callback_t callback, long userData)
        {
            return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
        }

        public static tobii_error_t tobii_eye_position_normalized_unsubscribe(IntPtr device)
        {
            return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
        }

        public static tobii_error_t tobii_wait_for_callbacks(IntPtr[] devices)
        {
            return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
        }

        public static tobii_error_t tobii_device_process_callbacks(IntPtr device)
        {
            return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
        }
    }
}
