namespace TelroVex
{
	/// <summary>
	/// The parameters of a DrasaNo ("Mango") RTSP address: each one's name on the wire is given by
	/// DrasaNoParamsConverter (multicast, mcast_addr, mcast_port, cam, imgsize, framerate, rcmode,
	/// const_bitrate, ngop, q); E_DrasaNo_RtspMsg_unknown stands for a name the converter does not know.
	/// </summary>
	public enum EDrasaNoRtspMsgParam
	{
		E_DrasaNo_RtspMsg_unknown = 0,
		E_DrasaNo_RtspMsg_multicast,
		E_DrasaNo_RtspMsg_mcast_addr,
		E_DrasaNo_RtspMsg_mcast_port,
		E_DrasaNo_RtspMsg_cam,
		E_DrasaNo_RtspMsg_imgsize,
		E_DrasaNo_RtspMsg_framerate,
		E_DrasaNo_RtspMsg_rcmode,
		E_DrasaNo_RtspMsg_const_bitrate,
		E_DrasaNo_RtspMsg_ngop,
		E_DrasaNo_RtspMsg_q,
	}
}
