using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace ONVIFCommunicationLayer.Discovery
{
	/// <summary>
	/// Used to test whether device replies to both discovery specifications(with targeted service that discovery wsdl defines and
	/// without targeted service specified)
	/// </summary>
	public class DiscoveryMessageInspector : IClientMessageInspector
	{
		/// <summary>
		/// Replaces every outgoing request with a probe whose body names the
		/// NetworkVideoTransmitter type. Returning null means AfterReceiveReply gets null
		/// correlation state.
		/// </summary>
		public object BeforeSendRequest(ref Message request, System.ServiceModel.IClientChannel channel)
		{
			var msg = new NetworkVideoTransmitterProbeMessage(request);
			request = msg;
			return null;
		}
		public void AfterReceiveReply(ref Message reply, object correlationState)
		{

		}
	}
}
