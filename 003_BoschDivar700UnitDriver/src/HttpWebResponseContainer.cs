/*
 * Wraps a single public HttpWebResponse field that code can assign and read.
 */
using System.Net;

namespace BoschDivar700UnitDriver
{
    class HttpWebResponseContainer
    {
        public HttpWebResponse response;
    }
}
