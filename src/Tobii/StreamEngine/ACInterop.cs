/*
 * Declares managed mirrors of the Tobii Stream Engine C API: vectors, device information and
 * device lists, calibration and gaze structures, status and error enums, and callback delegate
 * types. Structs use sequential layout and fixed-size inline strings, so the marshaller can move
 * them to and from native memory field by field. Enum values are spelled out to match the native
 * integers.
 */
using System;
using System.Runtime.InteropServices;

namespace Tobii.StreamEngine
{
    #region Structures and enums

    /// <summary>
    /// Two 32-bit floats in order, 8 bytes; TobiiVector3 adds z, for 12 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TobiiVector2
    {
        public float x;
        public float y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TobiiVector3
    {
        public float x;
        public float y;
        public float z;
    }

    /// <summary>
    /// CharSet.Ansi makes each ByValTStr field a fixed inline array of SizeConst single-byte
    /// characters. SizeConst counts the terminating null, so a 256 field holds at most 255
    /// characters. Changing any size or the field order shifts every later field and breaks the
    /// layout native code expects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct tobii_device_info_t
    {

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string serial_number;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string model;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string generation;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string firmware_version;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string integration_id;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string hw_calibration_version;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string hw_calibration_date;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string lot_id;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string integration_type;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string runtime_build_version;
    }

    /// <summary>
    /// The readiness enum at the end is marshalled as a 4-byte int, placed after the inline string
    /// arrays.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct tobii_enumerated_device_t
    {

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string url;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string serial_number;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string model;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string generation;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string firmware_version;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        public string integration;
        public tobii_device_readiness_t readiness;
    }

    /// <summary>
    /// The numbers must stay equal to the native constants, since values cross the boundary as
    /// plain integers.
    /// </summary>
    public enum tobii_device_readiness_t
    {
        TOBII_DEVICE_READINESS_WAITING_FOR_FIRMWARE_UPGRADE = 0x00,
        TOBII_DEVICE_READINESS_UPGRADING_FIRMWARE = 0x01,
        TOBII_DEVICE_READINESS_WAITING_FOR_DISPLAY_AREA = 0x02,
        TOBII_DEVICE_READINESS_WAITING_FOR_CALIBRATION = 0x03,
        TOBII_DEVICE_READINESS_CALIBRATING = 0x04,
        TOBII_DEVICE_READINESS_READY = 0x05,
        TOBII_DEVICE_READINESS_PAUSED = 0x06,
        TOBII_DEVICE_READINESS_MALFUNCTIONING = 0x07
    }

    public enum tobii_device_list_change_type_t
    {
        TOBII_DEVICE_LIST_CHANGE_TYPE_ADDED = 0,
        TOBII_DEVICE_LIST_CHANGE_TYPE_REMOVED = 1,
        TOBII_DEVICE_LIST_CHANGE_TYPE_CHANGED = 2
    }

    /// <summary>
    /// Values run from zero in sequence and must match the native enum.
    /// </summary>
    public enum tobii_feature_group_t
    {
        TOBII_FEATURE_GROUP_BLOCKED = 0,
        TOBII_FEATURE_GROUP_CONSUMER = 1,
        TOBII_FEATURE_GROUP_CONFIG = 2,
        TOBII_FEATURE_GROUP_PROFESSIONAL = 3,
        TOBII_FEATURE_GROUP_INTERNAL = 4
    }

    public enum tobii_capability_t
    {
        TOBII_CAPABILITY_DISPLAY_AREA_WRITABLE = 0,
        TOBII_CAPABILITY_CALIBRATION_2D = 1,
        TOBII_CAPABILITY_CALIBRATION_3D = 2,
        TOBII_CAPABILITY_PERSISTENT_STORAGE = 3,
        TOBII_CAPABILITY_CALIBRATION_PER_EYE = 4,
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_3D_GAZE_COMBINED = 5,
        TOBII_CAPABILITY_FACE_TYPE = 6,
        TOBII_CAPABILITY_COMPOUND_STREAM_USER_POSITION_GUIDE_XY = 7,
        TOBII_CAPABILITY_COMPOUND_STREAM_USER_POSITION_GUIDE_Z = 8,
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_LIMITED_IMAGE = 9,
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_PUPIL_DIAMETER = 10,
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_PUPIL_POSITION = 11,
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_EYE_OPENNESS = 12,
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_3D_GAZE_PER_EYE = 13,
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_USER_POSITION_GUIDE_XY = 14,
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_TRACKING_IMPROVEMENTS = 15,
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_CONVERGENCE_DISTANCE = 16,
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_IMPROVE_USER_POSITION_HMD = 17,
        TOBII_CAPABILITY_COMPOUND_STREAM_WEARABLE_INCREASE_EYE_RELIEF = 18
    }

    public enum tobii_firmware_upgrade_state_t
    {
        TOBII_FIRMWARE_UPGRADE_STATE_NOT_IN_PROGRESS = 0x00,
        TOBII_FIRMWARE_UPGRADE_STATE_IN_PROGRESS = 0x01
    }

    /// <summary>
    /// Has no StructLayout attribute, but C# structs are sequential by default, so the three corner
    /// vectors (36 bytes) keep this order.
    /// </summary>
    public struct tobii_display_area_t
    {

        public TobiiVector3 top_left_mm_xyz;
        public TobiiVector3 top_right_mm_xyz;
        public TobiiVector3 bottom_left_mm_xyz;
    }

    public enum tobii_enabled_eye_t
    {
        TOBII_ENABLED_EYE_LEFT = 0,
        TOBII_ENABLED_EYE_RIGHT = 1,
        TOBII_ENABLED_EYE_BOTH = 2
    }

    public enum tobii_error_t
    {
        TOBII_ERROR_NO_ERROR = 0,                            // No error
        TOBII_ERROR_INTERNAL = 1,                            // Internal error
        TOBII_ERROR_INSUFFICIENT_LICENSE = 2,                // Insufficient license
        TOBII_ERROR_NOT_SUPPORTED = 3,                       // Feature not supported
        TOBII_ERROR_NOT_AVAILABLE = 4,                       // Value not available (eg no image available from eye tracker)
        TOBII_ERROR_CONNECTION_FAILED = 5,                   // Connection failed
        TOBII_ERROR_TIMED_OUT = 6,                           // Operation timed out
        TOBII_ERROR_ALLOCATION_FAILED = 7,                   // Memory allocation failed
        TOBII_ERROR_INVALID_PARAMETER = 8,                   // One or more invalid parameters
        TOBII_ERROR_CALIBRATION_ALREADY_STARTED = 9,         // Calibration procedure has already been started
        TOBII_ERROR_CALIBRATION_NOT_STARTED = 10,            // Calibration procedure has not been started
        TOBII_ERROR_ALREADY_SUBSCRIBED = 11,                 // Callback is already subscribed
        TOBII_ERROR_NOT_SUBSCRIBED = 12,                     // Callback is not subscribed
        TOBII_ERROR_OPERATION_FAILED = 13,                   // System operation failed
        TOBII_ERROR_CONFLICTING_API_INSTANCES = 14,          // Conflicting API entrypoints have been detected (eg both commercial and developer)
        TOBII_ERROR_CALIBRATION_BUSY = 15,                   // Calibration is currently busy with starting, adding point, or computing, or discarding data
        TOBII_ERROR_CALLBACK_IN_PROGRESS = 16,               // Thread is already within callback, not allowed to call this function from within a callback
        TOBII_ERROR_TOO_MANY_SUBSCRIBERS = 17,               // No more subscribers allowed
        TOBII_ERROR_CONNECTION_FAILED_DRIVER = 18,           // Failed to connect to device; not installed, driver not installed, or misbehaving driver
        TOBII_ERROR_UNAUTHORIZED = 19                        // App is not authorized to execute the specified request
    }

    /// <summary>
    /// Reported separately for each eye in tobii_calibration_point_data_t.
    /// </summary>
    public enum tobii_calibration_point_status_t
    {
        TOBII_CALIBRATION_POINT_STATUS_FAILED_OR_INVALID = 0,
            TOBII_CALIBRATION_POINT_STATUS_VALID_BUT_NOT_USED_IN_CALIBRATION = 1,
            TOBII_CALIBRATION_POINT_STATUS_VALID_AND_USED_IN_CALIBRATION = 2
    }

    /// <summary>
    /// Holds the target point, then a status and a mapping point for the left eye, then the same
    /// pair for the right eye; the field order must follow the native struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tobii_calibration_point_data_t
    {

        public TobiiVector2 point_xy;
        public tobii_calibration_point_status_t left_status;
        public TobiiVector2 left_mapping_xy;
        public tobii_calibration_point_status_t right_status;
        public TobiiVector2 right_mapping_xy;
    }

    /// <summary>
    /// Each measurement group is preceded by its own validity field, so the validity and value
    /// pairs must keep this order to line up with native memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tobii_gaze_data_eye_t
    {

        public tobii_validity_t gaze_origin_validity;
        public TobiiVector3 gaze_origin_from_eye_tracker_mm_xyz;
        public tobii_validity_t eye_position_validity;
        public TobiiVector3 eye_position_in_track_box_normalized_xyz;
        public tobii_validity_t gaze_point_validity;
        public TobiiVector3 gaze_point_from_eye_tracker_mm_xyz;
        public TobiiVector2 gaze_point_on_display_normalized_xy;
        public tobii_validity_t eyeball_center_validity;
        public TobiiVector3 eyeball_center_from_eye_tracker_mm_xyz;
        public tobii_validity_t pupil_validity;
        public float pupil_diameter_mm;
    }

    /// <summary>
    /// Starts with a 64-bit timestamp, then a validity field and a position for each eye.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tobii_eye_position_normalized_t
    {

        public long timestamp_us;
        public tobii_validity_t left_validity;
        public TobiiVector3 left;
        public tobii_validity_t right_validity;
        public TobiiVector3 right;
    }
    #endregion

    #region Callbacks

    /// <summary>
    /// Every delegate here is Cdecl, to match the native calling convention. A delegate handed to
    /// native code must stay referenced from managed code as long as native code may call it,
    /// because the garbage collector does not track the native function pointer. Here size is
    /// declared as IntPtr, so it is pointer-sized like a native size_t.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void tobii_data_receiver_t(IntPtr data, IntPtr size, IntPtr user_data);

    /// <summary>
    /// LPStr marshals url as a null-terminated ANSI string; timestamp_us is a 64-bit value.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void tobii_device_list_change_callback_t(
        [MarshalAs(UnmanagedType.LPStr)] string url,
        tobii_device_list_change_type_t type,
        tobii_device_readiness_t readiness,
        long timestamp_us);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void tobii_device_url_receiver_t(
        [MarshalAs(UnmanagedType.LPStr)] string url,
        IntPtr user_data);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void tobii_digital_syncport_callback_t(
        uint signal,
        long timestamp_tracker_us,
        long timestamp_system_us,
        IntPtr user_data);

    /// <summary>
    /// The device record arrives by reference, so the layout of tobii_enumerated_device_t must
    /// match the native struct exactly.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void tobii_enumerated_device_receiver_t(
        ref tobii_enumerated_device_t enumerated_device,
        IntPtr user_data);

    /// <summary>
    /// The gaze record is passed by reference, as a pointer to the native struct.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void tobii_gaze_data_callback_t(
        ref tobii_gaze_data_t gaze_data,
        IntPtr user_data);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void tobii_face_type_receiver_t(
        [MarshalAs(UnmanagedType.LPStr)]string face_type,
        IntPtr user_data);

    /// <summary>
    /// Receives the normalized eye position record declared above, by reference.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void tobii_eye_position_normalized_callback_t(
        ref tobii_eye_position_normalized_t eye_position,
        IntPtr user_data);
    #endregion
}
