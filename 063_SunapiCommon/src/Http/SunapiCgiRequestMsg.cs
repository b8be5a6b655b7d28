/*
 * Describes one SUNAPI CGI request and turns it into a URI. The CGI choice picks the script path,
 * and the submenu, action and optional parameter pairs become the query string. Uri rebuilds the
 * path and calls Serialize on each read, so the query reflects the parameter list as it is when
 * Uri is read.
 */
using System;
using System.Linq;
using UnitDriverCommon;

namespace SunapiCommon.Http
{
    public class SunapiCgiRequestMsg : SunapiHttpRequestMsg
    {
        private const string SystemPath = "stw-cgi/system.cgi";
        private const string NetworkPath = "stw-cgi/network.cgi";
        private const string SecurityPath = "stw-cgi/security.cgi";
        private const string VideoPath = "stw-cgi/video.cgi";
        private const string ImagePath = "stw-cgi/image.cgi";
        private const string ServerPath = "stw-cgi/transfer.cgi";
        private const string EventRulesPath = "stw-cgi/eventrules.cgi";
        private const string EventSourcePath = "stw-cgi/eventsources.cgi";
        private const string EventStatusPath = "stw-cgi/eventstatus.cgi";
        private const string PtzConfigPath = "stw-cgi/ptzconfig.cgi";
        private const string PtzControlPath = "stw-cgi/ptzcontrol.cgi";
        private const string RecordingPath = "stw-cgi/recording.cgi";
        private const string SdkPath = "stw-cgi/opensdk.cgi";
        private const string MediaPath = "stw-cgi/media.cgi";
        private const string IoPath = "stw-cgi/io.cgi";

        private readonly SunapiMsgAction m_action;
        private readonly SunapiMsgCgi m_cgi;
        private readonly SunapiMsgSubmenu m_submenu;
        private readonly SunapiValuePairList m_paramValuePairList;

        public SunapiMsgCgi Cgi
        {
            get { return m_cgi; }
        }

        public SunapiMsgSubmenu Submenu
        {
            get { return m_submenu; }
        }

        public SunapiMsgAction Action
        {
            get { return m_action; }
        }

        public SunapiValuePairList ParamList
        {
            get { return m_paramValuePairList; }
        }

        public override Uri Uri
        {
            get
            {
                // Serialize returns a string starting with '?', which UriBuilder takes as the
                // query; an extra value starting with anything other than '?' or '#' would make
                // this constructor throw.
                var builder = new UriBuilder(Schema, m_connectParams.IPv4, Port, RequestPath, Serialize());
                return builder.Uri;
            }
        }

        private string RequestPath
        {
            get
            {
                switch (m_cgi)
                {
                    case SunapiMsgCgi.System:
                        return SystemPath;
                    case SunapiMsgCgi.Network:
                        return NetworkPath;
                    case SunapiMsgCgi.Security:
                        return SecurityPath;
                    case SunapiMsgCgi.Video:
                        return VideoPath;
                    case SunapiMsgCgi.Image:
                        return ImagePath;
                    case SunapiMsgCgi.Server:
                        return ServerPath;
                    case SunapiMsgCgi.EventRules:
                        return EventRulesPath;
                    case SunapiMsgCgi.EventSource:
                        return EventSourcePath;
                    case SunapiMsgCgi.EventStatus:
                        return EventStatusPath;
                    case SunapiMsgCgi.PtzConfig:
                        return PtzConfigPath;
                    case SunapiMsgCgi.PtzControl:
                        return PtzControlPath;
                    case SunapiMsgCgi.Recording:
                        return RecordingPath;
                    case SunapiMsgCgi.Sdk:
                        return SdkPath;
                    case SunapiMsgCgi.Media:
                        return MediaPath;
                    case SunapiMsgCgi.Io:
                    case SunapiMsgCgi.LocalOutputCgi:
                        return IoPath;
                    // ImageEnhancements is served by media.cgi and Option by image.cgi, so those
                    // requests differ from Media and Image requests only in their submenu, action
                    // and parameters.
                    case SunapiMsgCgi.ImageEnhancements:
                        return MediaPath;
                    case SunapiMsgCgi.Option:
                        return ImagePath;
                    // An unmapped value yields an empty path, so the URI points at the host root
                    // with the query still attached.
                    default:
                        return String.Empty;
                }
            }
        }

        /// <summary>
        /// Stores the arguments as given; a null parameter list is allowed and later means the
        /// query holds only submenu and action.
        /// </summary>
        public SunapiCgiRequestMsg(ConnectParams connectParams, SunapiMsgCgi cgi, SunapiMsgSubmenu submenu, SunapiMsgAction action, SunapiValuePairList @params)
        {
            m_connectParams = connectParams;
            m_cgi = cgi;
            m_submenu = submenu;
            m_action = action;
            m_paramValuePairList = @params;
        }

        /// <summary>
        /// Builds the query in a fixed order: submenu, then action, then each parameter pair
        /// serialized and joined with '&amp;'. Enum names are lowercased with the invariant
        /// culture, so a submenu named Count becomes count whatever the machine's locale.
        /// </summary>
        public string Serialize()
        {
            // Write "msubmenu=count&action=updown"
            var str = new System.Text.StringBuilder("?");
            str.Append("msubmenu=").Append(Submenu.ToString().ToLowerInvariant());
            str.Append("&").Append("action=").Append(m_action.ToString().ToLowerInvariant());

            // Write params in the value pair list : "&" + "Direction=D&Speed=1"
            if (m_paramValuePairList != null && m_paramValuePairList.Any())
            {
                str.Append("&").Append(string.Join("&", m_paramValuePairList.Select(s => s.Serialize()).ToArray()));
            }

            // Serialized string : "?msubmenu=count&action=updown&Direction=D&Speed=1"
            return str.ToString();
        }
    }
}
