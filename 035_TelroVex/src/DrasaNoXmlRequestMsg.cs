/*
 * Describes a GET for one XML document on the device, where a single enum value picks both the
 * file name in the path and the type used to deserialize the reply. For example, TTLIn_Status
 * builds /user/GetTTLStatus.xml on the IPv4 address and control port and expects a TTL_Status
 * back. An enum value not listed in either switch yields null from both properties.
 */
using System;
using System.Xml.Serialization;

using UnitDriverBase;
using UnitDriverCommon;

namespace TelroVex
{
	internal class DrasaNoXmlRequestMsg : RequestMsg, DrasaNoXmlRequestMsgIFace
	{
		private MangoXmlObjectType m_mangoXmlObject;


		public DrasaNoXmlRequestMsg( ConnectParams connectParams, MangoXmlObjectType mangoXmlObject )
		{
			m_connectParams = connectParams;
			m_mangoXmlObject = mangoXmlObject;
		}

		public override Uri Uri
		{
			get
			{
				// The URI is rebuilt on every read, so it reflects the connect parameters held at
				// that moment.
				return BuildRequestUri();
			}
		}

		private Uri BuildRequestUri()
		{
			string relativePath = string.Format( "/user/{0}.xml", MangoXmlNameToGet );
			// Schema comes from the base class, and the control port is cast to int for
			// UriBuilder.
			UriBuilder uriBuilder = new UriBuilder( Schema, m_connectParams.IPv4, (int)m_connectParams.ControlPort, relativePath );
			return uriBuilder.Uri;
		}

		public Type MangoXmlObjectToGet
		{
			get
			{
				switch( m_mangoXmlObject )
				{
					case MangoXmlObjectType.AnalogVideoSettings:
						return typeof( AnalogVideoSettings );

					case MangoXmlObjectType.NetworkSettings:
						return typeof( NetworkSettings );

					// Both TTL variants deserialize into the same type but request different file
					// names in MangoXmlNameToGet.
					case MangoXmlObjectType.TTLIn_Status:
					case MangoXmlObjectType.TTLOut_Status:
						return typeof( TTL_Status );

					case MangoXmlObjectType.VideoAnalyticsEventManager:
						return typeof( VideoAnalyticsEventManager );

					default:
						return null;
				}
			}
		}

		private string MangoXmlNameToGet
		{
			get
			{
				switch( m_mangoXmlObject )
				{
					case MangoXmlObjectType.AnalogVideoSettings:
						return "AnalogVideoSettings";

					case MangoXmlObjectType.NetworkSettings:
						return "NetworkSettings";

					case MangoXmlObjectType.TTLOut_Status:
						return "TTL_STATUS";

					case MangoXmlObjectType.TTLIn_Status:
						return "GetTTLStatus";

					case MangoXmlObjectType.VideoAnalyticsEventManager:
						return "VideoAnalyticsEventManager";

					default:
						return null;
				}
			}
		}
	}
}
