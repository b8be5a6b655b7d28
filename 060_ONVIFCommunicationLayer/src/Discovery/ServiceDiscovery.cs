/*
 * Rebuilds an outgoing discovery request as a WS-Discovery Probe limited to ONVIF
 * NetworkVideoTransmitter devices, and compares discovery results by endpoint address.
 * NetworkVideoTransmitterProbeMessage wraps an existing WCF message: it writes its own Probe body
 * and passes version, properties, headers and flags through to the wrapped message. OnvifDefines
 * supplies the namespaces and type name that both the body and the header removal use.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.ServiceModel.Discovery;

namespace ONVIFCommunicationLayer.Discovery
{
	public class NetworkVideoTransmitterProbeMessage : System.ServiceModel.Channels.Message
	{
		private readonly System.ServiceModel.Channels.Message m_originalMsg;

		public NetworkVideoTransmitterProbeMessage(System.ServiceModel.Channels.Message originalMsg)
		{
			m_originalMsg = originalMsg;
			// Headers below returns this same collection, so removing ReplyTo here also removes it
			// from the probe that is sent.
			m_originalMsg.Headers.RemoveAll("ReplyTo", OnvifDefines.SoapAddressing);
		}

		/// <summary>
		/// Writes &lt;Probe&gt;&lt;Types
		/// xmlns:dn="..."&gt;dn:NetworkVideoTransmitter&lt;/Types&gt;&lt;/Probe&gt; in the
		/// discovery namespace and never writes the wrapped message's body.
		/// </summary>
		protected override void OnWriteBodyContents(System.Xml.XmlDictionaryWriter w)
		{
			w.WriteStartElement("Probe", OnvifDefines.SoapDiscovery);
			w.WriteStartElement("Types", OnvifDefines.SoapDiscovery);
			// The dn prefix is declared on Types so that the qualified-name text value resolves to
			// the ONVIF network namespace.
			w.WriteAttributeString("xmlns:dn", OnvifDefines.RemoteDiscovery);
			w.WriteValue($"dn:{OnvifDefines.NvtType}");
			w.WriteEndElement();	//types
			w.WriteEndElement();	//probe
		}

		public override System.ServiceModel.Channels.MessageVersion Version => m_originalMsg.Version;
		public override System.ServiceModel.Channels.MessageProperties Properties => m_originalMsg.Properties;
		public override System.ServiceModel.Channels.MessageHeaders Headers => m_originalMsg.Headers;
		public override bool IsEmpty => m_originalMsg.IsEmpty;
		public override bool IsFault => m_originalMsg.IsFault;
	}


	internal static class OnvifDefines
	{
		public const string SoapDiscovery = @"http://schemas.xmlsoap.org/ws/2005/04/discovery";
		public const string SoapAddressing = @"http://schemas.xmlsoap.org/ws/2004/08/addressing";
		public const string RemoteDiscovery = @"http://www.onvif.org/ver10/network/wsdl";
		public const string NvtType = "NetworkVideoTransmitter";
	}

	public class EndPointAddressComparer : EqualityComparer<EndpointDiscoveryMetadata>
	{
		public override bool Equals(EndpointDiscoveryMetadata x, EndpointDiscoveryMetadata y)
		{
			// A null x, a null y or an x without an address gives false, so two entries that both
			// lack an address never count as equal.
			return x != null && x.Address != null && y != null && x.Address.Equals(y.Address);
		}

		public override int GetHashCode(EndpointDiscoveryMetadata obj)
		{
			// Returning 0 for a null entry or a missing address keeps the hash in line with
			// Equals, which treats those entries as unequal to everything.
			if (obj == null || obj.Address == null)
				return 0;
			return obj.Address.GetHashCode();
		}
	}
}
