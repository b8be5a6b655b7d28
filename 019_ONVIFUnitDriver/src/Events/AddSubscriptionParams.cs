/*
 * Carries the unit Guid, connection parameters and service URL that AddSubscription reads. It
 * rejects an empty Guid or URL and casts the parameters to OnvifConnectParams.
 */
using System;
using UnitDriverCommon;

namespace ONVIFUnitDriver.Events
{
    public class AddSubscriptionParams
    {
        private ConnectParams m_connectParams;
        private string m_serviceUrl;
        private Guid m_guid;

        public ConnectParams ConnectParams { get { return m_connectParams; } set { m_connectParams = value; } }

        public string ServiceUrl { get { return m_serviceUrl; } set { m_serviceUrl = value; } }

        public Guid Guid { get { return m_guid; } set { m_guid = value; } }

        /// <summary>
        /// Stores the arguments as given without checking them, so bad values only fail later in
        /// AddSubscription.
        /// </summary>
        public AddSubscriptionParams(Guid guid, ConnectParams connectParams, string serviceUrl)
        {
            Guid = guid;
            ConnectParams = connectParams;
            ServiceUrl = serviceUrl;
        }
    }
}
