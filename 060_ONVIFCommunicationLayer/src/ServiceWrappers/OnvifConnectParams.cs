using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using UnitDriverCommon;

namespace ONVIFCommunicationLayer
{
    /// <summary>
    /// The unit's connect parameters plus what an ONVIF call needs: the authentication method the
    /// device accepted and the offset of the device clock (WS-UsernameToken timestamps are made in
    /// device time).
    /// </summary>
    public class OnvifConnectParams : ConnectParams
    {
        public OnvifConnectParams()
        {
            ConnectTimeout = TimeSpan.FromSeconds(10);
        }

        /// <summary>Copies the unit's parameters; an OnvifConnectParams also keeps its ONVIF fields.</summary>
        public OnvifConnectParams(ConnectParams other) : this()
        {
            if (other == null)
                return;
            foreach (var p in typeof(ConnectParams).GetProperties())
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                    p.SetValue(this, p.GetValue(other, null), null);
            if (other is OnvifConnectParams onvif)
            {
                AuthMethod = onvif.AuthMethod;
                TimeDiff = onvif.TimeDiff;
                ConnectTimeout = onvif.ConnectTimeout;
                ClientCertificate = onvif.ClientCertificate;
                LoginId = onvif.LoginId;
            }
        }

        /// <summary>How requests are authenticated.</summary>
        public AuthenticationMethod AuthMethod { get; set; }

        /// <summary>Device clock minus local clock.</summary>
        public TimeSpan TimeDiff { get; set; }

        /// <summary>Time allowed for one call.</summary>
        public TimeSpan ConnectTimeout { get; set; }

        /// <summary>Client certificate for HTTPS, when the device asks for one.</summary>
        public X509Certificate2 ClientCertificate { get; set; }

        /// <summary>Identity of the login the calls are made under (for logs).</summary>
        public string LoginId { get; set; }

        /// <summary>
        /// Ends a call's channel: closed when it is usable, aborted when it faulted.
        /// </summary>
        public void BeforeServiceCallClose(object serviceChannel)
        {
            var channel = serviceChannel as ICommunicationObject;
            if (channel == null)
                return;
            try
            {
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
            catch (Exception)
            {
                channel.Abort();
            }
        }
    }
}
