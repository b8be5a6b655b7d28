using System.Collections.Generic;
using System.ServiceModel.Channels;

namespace ONVIFCommunicationLayer.ServiceWrappers
{
	/// <summary>
	/// ONVIF services can contain custom header elements that have to be set on messages.
	/// The dictionary maps message actions to the header elements that have to be added for them.
	/// </summary>
	public interface ICustomHeaderElements
	{
		/// <summary>
		/// The property is get-only, but callers can still change the dictionary and its lists.
		/// </summary>
		Dictionary<string, List<MessageHeader>> ActionToHeaderElementsDict { get; }
	}
}
