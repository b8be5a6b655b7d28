using System;
using System.Net;
using System.Xml;
using OnvifServiceReferencesSoap = OnvifServicesSoap.OnvifServiceReferencesSoap;

namespace ONVIFUnitDriver.Events
{
    /// <summary>
    /// Helpers of the base-notification (push) path, on the OASIS WS-BaseNotification types.
    /// </summary>
    public static partial class OnvifEventHelpers
    {
        /// <summary>
        /// The address the camera is told to send its notifications to. An empty host (Mono's
        /// Dns.GetHostEntry("") gives no host name) stands for this machine, by its name.
        /// </summary>
        public static Uri CreateEventUri(string host, ushort port)
        {
            return new UriBuilder(Uri.UriSchemeHttp, string.IsNullOrEmpty(host) ? Dns.GetHostName() : host, port, "/").Uri;
        }

        public static OnvifServiceReferencesSoap.Subscribe CreateSubscribeRequest(Uri consumerUri)
        {
            return new OnvifServiceReferencesSoap.Subscribe
            {
                ConsumerReference = new OnvifServiceReferencesSoap.EndpointReferenceType
                {
                    Address = new OnvifServiceReferencesSoap.AttributedURIType { Value = consumerUri.ToString() }
                }
            };
        }

        public static string ConvertToString(DateTime time)
        {
            return XmlConvert.ToString(time, XmlDateTimeSerializationMode.Utc);
        }

        public static Uri ConvertEndpointReferenceTypeToUri(OnvifServiceReferencesSoap.EndpointReferenceType oasisEndpoint)
        {
            return ConvertEndpointReferenceTypeToUri(ConvertEndpointReferenceType(oasisEndpoint));
        }
    }
}
