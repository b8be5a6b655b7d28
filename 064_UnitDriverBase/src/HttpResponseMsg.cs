/*
 * Response type with no members of its own beyond implementing IHttpResponseMsg.
 */
using UnitDriverCommon;

namespace UnitDriverBase
{
    public class HttpResponseMsg : IHttpResponseMsg
    {
    }
}
