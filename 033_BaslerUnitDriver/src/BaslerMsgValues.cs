using System;
using System.Diagnostics.CodeAnalysis;


namespace BaslerUnitDriver
{
    /// <summary>
    /// Action requested on a parameter. The numeric order matters to anything that stores or
    /// compares these values, so new entries belong at the end.
    /// </summary>
    public enum EBaslerMsgAction
    {
        NoAction,
        Default, 
        GetValue,
        Execute,
        SetValue,
        GetEntries,
        GetMin,
        GetMax
    }

    /// <summary>
    /// The commit entries correspond to the *_commit parameters in EBaslerMsgParam, which apply a
    /// group of pending settings together.
    /// </summary>
    public enum EBaslerGroupAction
    {
        Nothing,
        Configure,
        SelectStream,
        NetworkCommit,
        SerialCommit,
        StreamingCommit
    }

    // To add a new parameter, add the new parameter type to this enum 
    // and then add the correspond entry in the function:
    // BaslerParamValuePairBuilder.Build
    public enum EBaslerMsgParam
    {
        // Dummy - used for sub messages (such as NTP Servers)
        E_BaslerMsg_unknown,

        // System
        E_BaslerMsg_system_model,
        /// <summary>
        /// Read during Connect to derive the unit Guid, so every camera must answer it.
        /// </summary>
        E_BaslerMsg_system_mac,
        E_BaslerMsg_system_reboot,

        // Sensor
        E_BaslerMsg_sensor_frame_rate_mode,

        // Stream Config - common
        E_BaslerMsg_stream_encoder_type,
        /// <summary>
        /// Connect sets this to 0 before reading the encoder type, so the encoder type it reads
        /// belongs to stream 0.
        /// </summary>
        E_BaslerMsg_stream_selector,
        E_BaslerMsg_stream_alarm_buffer_size,
        E_BaslerMsg_stream_post_alarm_buffer_size,
        E_BaslerMsg_stream_alarm_buffer_disable,
        
        // Stream config - H264 only
        E_BaslerMsg_stream_encoder_Mode,
        E_BaslerMsg_stream_frame_rate_scaling,
        E_BaslerMsg_stream_bit_rate,
        E_BaslerMsg_stream_quality,
        E_BaslerMsg_stream_gop_milisecond,

        // Streaming - common
        E_BaslerMsg_streaming_enabled,
        E_BaslerMsg_streaming_multicast,
        E_BaslerMsg_streaming_multicastOnDemand,
        
        // streaming - multicast only
        E_BaslerMsg_streaming_multicast_ip,
        E_BaslerMsg_streaming_multicast_port,
        /// <summary>
        /// The RTSP port read from the camera can be used to set BaslerVideoRequestMsg.RtspPort in
        /// place of the default 554.
        /// </summary>
        E_BaslerMsg_streaming_rtsp_port,

        // E_BaslerMsg_streaming_commit includes all the params above
        E_BaslerMsg_streaming_commit,

        // ImageControl
        E_BaslerMsg_imageControls_saturation,
        E_BaslerMsg_imageControls_exposure_offset,

        // Network
        E_BaslerMsg_network_dhcp,

        // network - static only
        E_BaslerMsg_network_static_ip,
        E_BaslerMsg_network_static_subnet_mask,
        E_BaslerMsg_network_static_gateway,

        // E_BaslerMsg_network_commit includes all the params above
        E_BaslerMsg_network_commit,

        // Serial
        E_BaslerMsg_serial_forwarding,

        // serial - Forwarding - tcp only
        E_BaslerMsg_serial_baud_rate,
        E_BaslerMsg_serial_line_config,
        E_BaslerMsg_serial_port,

        // Serial - mode - rs232 or rs485 only
        E_BaslerMsg_serial_mode,

        // E_BaslerMsg_serial commits include all the params above
        E_BaslerMsg_serial_commit,

        // Digital Io
        E_BaslerMsg_inputPin_mode,
        E_BaslerMsg_outputPin_state,


        // Alarm
        E_BaslerMsg_alarm_source_selector,
        E_BaslerMsg_alarm_source_enable,
        E_BaslerMsg_alarm_action_selector,
        E_BaslerMsg_alarm_action_enable,
        E_BaslerMsg_alarm_action_httpUrl,
        E_BaslerMsg_alarm_action_httpUrlEnd,

        // Video mode
        E_BaslerMsg_video_mode,

        // Video Buffer
        E_BaslerMsg_video_buffer,

        // multicast
        E_BaslerMsg_multicast,

        // operation mode
        E_BaslerMsg_operation_mode,

        // query param
        E_BaslerMsg_param,

        // ----------- AddOn BIP -----------

        // IO Group
        E_BaslerMsg_iogroup_selector,
        E_BaslerMsg_iogroup_direction,
        E_BaslerMsg_iogroup_triggerMode,
        E_BaslerMsg_iogroup_state,
        E_BaslerMsg_iogroup_function,

        // Motion
        E_BaslerMsg_Motion_RoiSelector,
        E_BaslerMsg_Motion_Enabled,
        E_BaslerMsg_Motion_RoiEnabled,
        E_BaslerMsg_Motion_RoiPosition,
        E_BaslerMsg_Motion_RoiSensibility,
        E_BaslerMsg_Motion_RoiThreshold,
        E_BaslerMsg_Motion_RoiLimit,

        // Sensor cropping
        E_BaslerMsg_Sensor_Cropping_Left,
        E_BaslerMsg_Sensor_Cropping_Top,
        E_BaslerMsg_Sensor_Cropping_Width,
        E_BaslerMsg_Sensor_Cropping_Height,
        E_BaslerMsg_Sensor_Cropping_Max_Width,
        E_BaslerMsg_Sensor_Cropping_Max_Height,

        // Stream cropping
        E_BaslerMsg_Stream_Cropping_Left,
        E_BaslerMsg_Stream_Cropping_Top,
        E_BaslerMsg_Stream_Cropping_Width,
        E_BaslerMsg_Stream_Cropping_Height,
        
    }
}
