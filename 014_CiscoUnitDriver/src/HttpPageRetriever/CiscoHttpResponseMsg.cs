/*
 * Response message holding a parameter/value list, created empty so the page retriever can append
 * header and XML pairs straight away.
 */
namespace CiscoUnitDriver.HttpPageRetriever
{
    using UnitDriverBase;

    public class CiscoHttpResponseMsg: HttpResponseMsg
    {
        public CiscoHttpResponseMsg()
        {
            this.ParamValuePairList = new CiscoMsgParamValuePairList();
        }

        public CiscoMsgParamValuePairList ParamValuePairList
        {
            get;
            set;
        }
    }
}
