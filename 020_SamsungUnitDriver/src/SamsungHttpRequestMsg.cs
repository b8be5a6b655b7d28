/*
 * Describes one HTTP request to a Samsung unit. The action selects which CGI script under cgi-bin
 * is called, and the list of parameter pairs becomes the query string. The Uri property joins the
 * scheme, the IPv4 address from the connection parameters, the port, the action's path and the
 * serialized query each time it is read.
 */
using System;
using System.Linq;
using UnitDriverBase;
using UnitDriverCommon;

namespace SamsungUnitDriver
{
    internal class SamsungHttpRequestMsg : RequestMsg
    {
        #region Consts
        private const string ControlCgiPath = "cgi-bin/control.cgi";
        private const string PtzCgiPath = "cgi-bin/ptz.cgi";
        private const string PtzMoveCgiPath = "cgi-bin/ptzmove.cgi";
        private const string PtzTraceCgiPath = "cgi-bin/ptztrace.cgi";
        private const string AboutCgiPath = "cgi-bin/about.cgi";
        private const string SystemCgiPath = "cgi-bin/system.cgi";
        #endregion

        #region Fields
        private readonly SamsungMsgAction m_action;
        private readonly SamsungValuePairList m_paramValuePairList;
        #endregion

        #region Properties
        public SamsungMsgAction Action
        {
            get
            {
                return m_action;
            }
        }

        public override Uri Uri
        {
            get
            {
                // The URI is rebuilt on every read. UriBuilder requires its last argument to be
                // empty or to start with '?' or '#', which is why Serialize adds the leading '?'.
                return new UriBuilder(Schema, m_connectParams.IPv4, Port, RequestPath, Serialize()).Uri;
            }
        }

        public string RequestPath
        {
            get
            {
                // Several actions share one script. Position queries, PTZ commands and menu
                // actions all use ptz.cgi, while iris control and focus mode use system.cgi.
                // Unlisted actions get an empty path, which points at the host root.
                switch (m_action)
                {
                    case SamsungMsgAction.GetPtzCaps:
                        return AboutCgiPath;
                    case SamsungMsgAction.GetPtzPosition:
                    case SamsungMsgAction.DoPtzCommand:
                    case SamsungMsgAction.DoMenuAction:
                        return PtzCgiPath;
                    case SamsungMsgAction.DoAuxAction:
                        return ControlCgiPath;
                    case SamsungMsgAction.DoPtzTrace:
                        return PtzTraceCgiPath;
                    case SamsungMsgAction.DoPtzMoveCommand:
                        return PtzMoveCgiPath;
                    case SamsungMsgAction.IrisControl:
                    case SamsungMsgAction.SetFocusMode:
                        return SystemCgiPath;
                    default:
                        return string.Empty;
                }
            }
        }
        #endregion

        #region Ctor
        /// <summary>
        /// Stores the connection parameters in the base field. The pair list may be null, which
        /// Serialize treats as no parameters.
        /// </summary>
        public SamsungHttpRequestMsg(ConnectParams connectParams, SamsungMsgAction action, SamsungValuePairList @params)
        {
            m_connectParams = connectParams;
            m_paramValuePairList = @params;
            m_action = action;
        }
        #endregion

        #region Public Methods
        public string Serialize()
        {
            string serializedParams = string.Empty;

            // Pairs are joined with '&' in list order: pan=10 then tilt=5 give "?pan=10&tilt=5". A
            // null or empty list returns an empty string with no '?'.
            if (m_paramValuePairList != null && m_paramValuePairList.Any())
            {
                serializedParams = string.Join("&", m_paramValuePairList.Select(s => s.Serialize()).ToArray());
            }

            if(!string.IsNullOrEmpty(serializedParams))
            {
                return "?" + serializedParams;
            }
            return serializedParams;
        }
        #endregion

        #region Private Methods
        #endregion
    }
}
