/*
 * Relative request paths that SanyoHttpRequestMsg picks per action and passes to UriBuilder.
 */
namespace SanyoUnitDriver {
    internal class SanyoMsgHelpers {
        public const string ConnectPath = "cgi-bin/lang.cgi";
        public const string LivePath = "liveimg.cgi";
        public const string StatusPath = "cgi-bin/cam_set.cgi";
        public const string STR_DYNAMIC_IP_TAG = "{IP}";
    }
}
