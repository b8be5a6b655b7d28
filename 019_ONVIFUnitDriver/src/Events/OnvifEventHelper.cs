using System;
using System.Net;
using System.Xml;
using OnvifServicesSoap.OnvifServiceReferencesSoap;

namespace ONVIFUnitDriver.Events
{
    /// <summary>
    /// Helpers of the base-notification (push) path, on the OASIS WS-BaseNotification types.
    /// </summary>
    public static class OnvifEventHelper
    {
        /// <summary>
        /// The address the camera is told to send its notifications to. An empty host (Mono's
        /// Dns.GetHostEntry("") gives no host name) stands for this machine, by its name.
        /// </summary>
        public static Uri CreateEventUri(string host, ushort port)
        {
            return new UriBuilder(Uri.UriSchemeHttp, string.IsNullOrEmpty(host) ? Dns.GetHostName() : host, port, "/").Uri;
        }

        public static Subscribe CreateSubscribeRequest(Uri consumerUri)
        {
            return new Subscribe { ConsumerReference = new EndpointReferenceType { Address = new AttributedURIType { Value = consumerUri.ToString() } } };
        }

        public static string ConvertToString(DateTime time)
        {
            return XmlConvert.ToString(time, XmlDateTimeSerializationMode.Utc);
        }

        public static Uri ConvertEndpointReferenceTypeToUri(EndpointReferenceType endpointReferenceType)
        {
            if (endpointReferenceType == null || endpointReferenceType.Address == null || endpointReferenceType.Address.Value == null)
                return null;
            var uri = new Uri(endpointReferenceType.Address.Value);
            return uri.IsWellFormedOriginalString() && uri.Scheme == Uri.UriSchemeHttp ? uri : null;
        }
    }
}
