using System;
using System.ServiceModel.Channels;

namespace ONVIFCommunicationLayer.ServiceWrappers
{
    /// <summary>Conversions and bindings the ONVIF drivers share.</summary>
    public static class ServiceHelper
    {
        /// <summary>The ONVIF date and time (UTC) as a DateTime; null when it is not a valid date.</summary>
        public static DateTime? ConvertOnvifDateTimeToSystemDateTime(OnvifServicesLatest.DateTime1 onvifDateTime)
        {
            if (onvifDateTime == null || onvifDateTime.Date == null || onvifDateTime.Time == null)
                return null;
            try
            {
                return new DateTime(onvifDateTime.Date.Year, onvifDateTime.Date.Month, onvifDateTime.Date.Day,
                    onvifDateTime.Time.Hour, onvifDateTime.Time.Minute, onvifDateTime.Time.Second, DateTimeKind.Utc);
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        /// <summary>An HTTP binding of the message version, for a service this side hosts.</summary>
        public static CustomBinding CreateBinding(MessageVersion messageVersion, AuthenticationMethod method)
        {
            return ClientBuilder.CreateBinding(false, messageVersion, method);
        }
    }
}
