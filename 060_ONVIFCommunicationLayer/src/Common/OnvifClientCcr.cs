using System;
using System.Collections.Generic;

namespace ONVIFCommunicationLayer
{
    /// <summary>The ONVIF services a client talks to.</summary>
    public enum ServiceType
    {
        DEVICE,
        MEDIA,
        MEDIA2,
        PTZ,
        IMAGING,
        DEVICEIO,
        EVENTS,
        RECORDING,
        REPLAY,
        SEARCH
    }

    /// <summary>
    /// What a client learnt per service address: a ticket a service handed out for an address
    /// other than the one first asked, and the authentication that address takes.
    /// </summary>
    public class OnvifClientCcr
    {
        private readonly Dictionary<string, Tuple<ServiceType, object>> m_tickets = new Dictionary<string, Tuple<ServiceType, object>>();
        private readonly Dictionary<string, AuthenticationMethod> m_authentication = new Dictionary<string, AuthenticationMethod>();

        public void SetTicketForServiceWithOtherAuthAddress(ServiceType service, string serviceAddress, object ticket)
        {
            lock (m_tickets)
                m_tickets[serviceAddress] = Tuple.Create(service, ticket);
        }

        public object GetTicket(string serviceAddress)
        {
            lock (m_tickets)
                return m_tickets.TryGetValue(serviceAddress, out var entry) ? entry.Item2 : null;
        }

        public void SetAuthenticationForAddress(string serviceAddress, AuthenticationMethod method)
        {
            lock (m_authentication)
                m_authentication[serviceAddress] = method;
        }

        public AuthenticationMethod GetAuthenticationForAddress(string serviceAddress, AuthenticationMethod fallback)
        {
            lock (m_authentication)
                return m_authentication.TryGetValue(serviceAddress ?? string.Empty, out var method) ? method : fallback;
        }
    }
}
