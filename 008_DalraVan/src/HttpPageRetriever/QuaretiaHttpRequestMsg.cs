/*
 * Builds the HTTP request URI for a camera command: the action picks the CGI path and the
 * parameter pairs become the query string.
 */
namespace DalraVan.HttpPageRetriever
{
    using System;
    using System.Linq;

    using UnitDriverBase;

    using UnitDriverCommon;

    /// <summary>
    /// Сообщение запроса команды для камеры
    /// </summary>
    internal class QuaretiaHttpRequestMsg : RequestMsg
    {
        /// <summary>
        /// Путь запроса для получения параметров
        /// </summary>
        private const string ParamCgiPath = "nvc-cgi/admin/param.fcgi";

        private const string PtzCgiPath = "nvc-cgi/ptz/ptz2.fcgi";

        private readonly QuaretiaMsgAction m_action;

        private readonly QuaretiaValuePairList m_paramValuePairList;

        public QuaretiaMsgAction Action => m_action;

        public override Uri Uri
        {
            get
            {
                // Built on each read from Schema, the connection's IPv4 address, Port, the
                // action's path and the query from Serialize.
                return new UriBuilder(Schema, m_connectParams.IPv4, Port, RequestPath, this.Serialize()).Uri;
            }
        }

        private string RequestPath
        {
            get
            {
                switch (m_action)
                {
                    case QuaretiaMsgAction.GetParams:
                        return ParamCgiPath;
                    case QuaretiaMsgAction.Ptz:
                        return PtzCgiPath;
                }

                // NoAction, or any other value, gets an empty path, so the URI points at the host
                // root.
                return string.Empty;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public QuaretiaHttpRequestMsg(ConnectParams connectParams, QuaretiaMsgAction action, QuaretiaValuePairList @params)
        {
            m_connectParams = connectParams;
            m_paramValuePairList = @params;
            m_action = action;
        }

        /// <summary>
        /// Serialize params to request parameters string
        /// </summary>
        public string Serialize()
        {
            string s = string.Empty;
            if (m_paramValuePairList != null && m_paramValuePairList.Any())
            {
                // Example: an Action pair with value "query" and a Group pair with an empty value
                // join as "action=query&group".
                s = string.Join("&", m_paramValuePairList.Select(pair => pair.Serialize()).ToArray());
            }

            if (!string.IsNullOrEmpty(s))
            {
                // The UriBuilder constructor used in Uri accepts an extra value only if it is
                // empty or starts with '?' or '#', so the query needs this prefix.
                return "?" + s;
            }
            return s;
        }
    }
}
