/*
 * Describes one CGI request to the camera. The action chooses the request path in the constructor,
 * and RequestPath can later replace it. Uri is rebuilt on every read from the connect parameters,
 * the path and Serialize. Changes to ParamValueList or RequestPath therefore appear in the next
 * Uri read.
 */
namespace SeldeTix
{
    using System;
    using System.Text;

    using UnitDriverBase;

    using UnitDriverCommon;

    internal class EvderelHttpRequestMsg : RequestMsg
    {
        private string m_requestPath;

        protected EvderelMsgValuePairList m_ParamValueList;

        private readonly EvderelMsgAction m_requestAction;

        public EvderelHttpRequestMsg(ConnectParams connectParams, EvderelMsgAction requestAction)
            : this(connectParams, requestAction, new EvderelMsgValuePairList())
        {
        }

        /// <summary>
        /// The given list is stored as is, not copied, so later changes to it show up in the
        /// request.
        /// </summary>
        public EvderelHttpRequestMsg(ConnectParams connectParams, EvderelMsgAction requestAction, EvderelMsgValuePairList paramValueList)
        {
            m_ParamValueList = paramValueList;
            m_connectParams = connectParams;
            m_requestAction = requestAction;
            // Ptz, PtzConfig and Reboot each get their own CGI path; every other action uses the
            // parameter CGI.
            switch (requestAction)
            {
                case EvderelMsgAction.Ptz:
                    m_requestPath = EvderelMsgHelpers.PathPtzCommand;
                    break;

                case EvderelMsgAction.PtzConfig:
                    m_requestPath = EvderelMsgHelpers.PathPtzConfig;
                    break;

                case EvderelMsgAction.Reboot:
                    m_requestPath = EvderelMsgHelpers.PathRestart;
                    break;

                default:
                    m_requestPath = EvderelMsgHelpers.PathBase;
                    break;
            }
        }

        public EvderelMsgValuePairList ParamValueList
        {
            get
            {
                return m_ParamValueList;
            }

            set
            {
                m_ParamValueList = value;
            }
        }

        public EvderelMsgAction Action
        {
            get
            {
                return m_requestAction;
            }
        }

        public override Uri Uri
        {
            get
            {
                return BuildRequestUri();
            }
        }

        public string RequestPath
        {
            get
            {
                return m_requestPath;
            }

            set
            {
                m_requestPath = value;
            }
        }

        private Uri BuildRequestUri()
        {
            // UriBuilder treats an extra value that begins with '?' as the query. Reboot
            // serializes to an empty string, which leaves only the bare '?'.
            UriBuilder uriBuilder = new UriBuilder(
                this.Schema,
                m_connectParams.IPv4,
                (int)m_connectParams.ControlPort,
                this.RequestPath,
                "?" + Serialize());

            return uriBuilder.Uri;
        }

        public string Serialize()
        {
            if (m_requestAction == EvderelMsgAction.Reboot)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(1000);
            // The action string comes first. Each pair then adds '&' only when the builder already
            // holds text, so an empty action string leaves no leading '&'.
            sb.Append(EvderelParamsConverter.GetActionString(m_requestAction));

            foreach (EvderelMsgParamValuePair pair in m_ParamValueList)
            {
                if (sb.Length != 0)
                {
                    sb.Append("&");
                }

                if (m_requestAction == EvderelMsgAction.List)
                {
                    // List requests send only the group name, as group=<name>; the pair's value is
                    // ignored.
                    sb.Append("group=");
                    sb.Append(pair.Serialize());
                }
                else
                {
                    string value;
                    // PTZ values are sent as written, while all other values are percent-escaped;
                    // for example, "a b" becomes "a%20b".
                    if ((m_requestAction == EvderelMsgAction.Ptz) || (m_requestAction == EvderelMsgAction.PtzConfig))
                    {
                        value = pair.Value;
                    }
                    else
                    {
                        value = Uri.EscapeDataString(pair.Value);
                    }

                    sb.Append(pair.Serialize() + "=" + value);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Matches on the parameter alone, so a pair is found whatever its format values are.
        /// </summary>
        public bool Contains(EvderelMsgParam param)
        {
            return m_ParamValueList.Find(param) != null;
        }
    }
}
