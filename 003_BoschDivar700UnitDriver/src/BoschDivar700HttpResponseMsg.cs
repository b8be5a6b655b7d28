/*
 * Holds the parameter/value pairs of a unit HTTP response. The constructor starts the list empty
 * rather than null, and the setter can replace it.
 */
using UnitDriverBase;

namespace BoschDivar700UnitDriver
{
    class BoschDivar700HttpResponseMsg : HttpResponseMsg
    {
        private BoschDivar700MsgParamValuePairList m_paramValuePairList;

        public BoschDivar700MsgParamValuePairList ParamValuePairList
        {
            get { return m_paramValuePairList; }
            set { m_paramValuePairList = value; }
        }

        public BoschDivar700HttpResponseMsg()
        {
            m_paramValuePairList = new BoschDivar700MsgParamValuePairList();
        }

    }
}
