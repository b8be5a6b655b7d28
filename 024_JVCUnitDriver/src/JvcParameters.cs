/*
 * Defines the request kinds and parameter identifiers used to build JVC HTTP requests and to look
 * up values in their responses. Connect, for example, sends a param request for
 * network_interface_mac and system_model and then finds those same identifiers in the response
 * list.
 */
namespace JVCUnitDriver
{
    /// <summary>
    /// Passed to the JVCHttpRequestMsg constructor; the connect path uses param.
    /// </summary>
    enum JVCRequestType
    {
        video,
        param
    }
    public enum EJVCMsgParam
    {
		/// <summary>
		/// As the first member, unknown is the default value of any unassigned EJVCMsgParam field.
		/// </summary>
		E_JVCMsg_unknown,
		E_JVCMsg_video_encode,
		E_JVCMsg_video_framerate,
		E_JVCMsg_video_boundary,
		E_JVCMsg_video_framesize,
		E_JVCMsg_param_system_status,
		E_JVCMsg_param_system_model,
		E_JVCMsg_param_system_mode,
		E_JVCMsg_param_network_interface_ip,
		E_JVCMsg_param_network_interface_subnetmask,
		E_JVCMsg_param_network_interface_mac,
		E_JVCMsg_param_network_interface_status,
		E_JVCMsg_param_network_interface_dhcp_status,
		E_JVCMsg_param_network_gateway,
		E_JVCMsg_param_network_http_port,
		E_JVCMsg_param_network_http_port_status,
		E_JVCMsg_param_network_destination_x_status,
		E_JVCMsg_param_network_destination_x_host,
		E_JVCMsg_param_network_destination_x_port,
		E_JVCMsg_param_camera_identify,
		E_JVCMsg_param_camera_image_color,
		E_JVCMsg_param_camera_auto_exposure_reference,
		E_JVCMsg_param_camera_detection_status,
		E_JVCMsg_param_encode_x_framesize,
		E_JVCMsg_param_encode_x_bitrate,
		E_JVCMsg_param_encode_x_framerate,
		E_JVCMsg_param_encode_x_iframeinterval,
		E_JVCMsg_param_encode_x_quality,
		E_JVCMsg_param_encode_x_cbr_mode,
		E_JVCMsg_param_peripheral_output_pin_pin_x_status,
		E_JVCMsg_param_peripheral_output_pin_pin_x_duration,
    }
}
