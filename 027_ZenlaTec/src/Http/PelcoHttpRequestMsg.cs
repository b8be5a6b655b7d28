/*
 * Builds a request message for a path with a caller-chosen scheme, passing null as the base's
 * third argument.
 */
using UnitDriverBase;
using UnitDriverCommon;

namespace ZenlaTec.Http
{
    public sealed class PelcoHttpRequestMsg : SimpleHttpRequestMsg
    {
        public PelcoHttpRequestMsg(PelcoConnectParams connectParams, string path, string scheme)
                        : base (connectParams, path, null)
        {
            Schema = scheme;
        }
    }
}
