using System;
using UnitDriverCommon;

namespace UnitDriverBase
{
    /// <summary>
    /// A request to a unit. The scheme follows the connection's UseSSL setting; each request
    /// builds its own Uri from the connection parameters.
    /// </summary>
    public abstract class RequestMsg : IRequestMsg
    {
        protected ConnectParams m_connectParams;

        public ConnectParams ConnectParams
        {
            get { return m_connectParams; }
            set { m_connectParams = value; }
        }

        protected string Schema
        {
            get { return m_connectParams != null && m_connectParams.UseSSL ? Uri.UriSchemeHttps : Uri.UriSchemeHttp; }
        }

        public abstract Uri Uri { get; }
    }
}
