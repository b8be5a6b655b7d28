/*
 * Holds pairs parsed from a read reply; the list starts empty, so the parser can append directly.
 */
using UnitDriverBase;

namespace CanonUnitDriver
{
    class CanonHttpResponseMsg : HttpResponseMsg
    {
        public CanonHttpResponseMsg()
        {
            ParamValuePairList = new CanonMsgValuePairList();
        }

        public CanonMsgValuePairList ParamValuePairList { get; set; }
    }
}
