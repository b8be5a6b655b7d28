/*
 * Declares a callback whose only argument is the sending object.
 */
namespace ONVIFCommunicationLayer.OnvifServiceReferencesSoap
{
	public delegate void CallAsyncMethodHandler(object sender);
}
