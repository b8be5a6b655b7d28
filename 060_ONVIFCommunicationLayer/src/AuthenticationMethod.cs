/*
 * Lists authentication schemes, plus None and Unknown for no scheme or an unrecognised one.
 */
namespace ONVIFCommunicationLayer
{
	public enum AuthenticationMethod
	{
		None,
		UsernameToken,
		HttpDigest,
		HttpBasic,
		Unknown
	}
}
