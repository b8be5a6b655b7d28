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

        public virtual string Schema
        {
            get { return m_schema ?? (m_connectParams != null && m_connectParams.UseSSL ? Uri.UriSchemeHttps : Uri.UriSchemeHttp); }
            set { m_schema = value; }
        }
        private string m_schema;

        /// <summary>
        /// The unit's control port for the scheme in use (SecureControlPort with SSL).
        /// </summary>
        public virtual int Port
        {
            get { return m_connectParams == null ? -1 : (int)(m_connectParams.UseSSL ? m_connectParams.SecureControlPort : m_connectParams.ControlPort); }
        }

        public abstract Uri Uri { get; }
    }
}
