/*
 * Response whose pair list starts empty, so Find and Add work without a null check.
 */
using UnitDriverBase;

namespace EvmeBex.HttpPageRetriever
{
    class IxvitraHttpResponseMsg : HttpResponseMsg
    {
        public IxvitraHttpResponseMsg()
        {
            ParamValuePairList = new IxvitraMsgValuePairList();
        }

        public IxvitraMsgValuePairList ParamValuePairList { set; get; }
    }
}
