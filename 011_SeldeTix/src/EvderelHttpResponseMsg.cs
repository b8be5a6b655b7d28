/*
 * Response message that collects the parameter pairs parsed from a unit reply. The page retriever
 * fills it, and the configuration comparer reads it.
 */
namespace SeldeTix
{
    using UnitDriverBase;

    internal class EvderelHttpResponseMsg : HttpResponseMsg
    {
        private EvderelMsgValuePairList m_ParamValuePairList;

        public EvderelHttpResponseMsg()
        {
            m_ParamValuePairList = new EvderelMsgValuePairList();
        }

        public EvderelMsgValuePairList ParamValuePairList
        {
            get
            {
                return m_ParamValuePairList;
            }

            set
            {
                m_ParamValuePairList = value;
            }
        }

        public void Add(EvderelMsgParam param, string value, params object[] formatItemValues)
        {
            // The format item values tell indexed parameters apart; for example, a motion zone's
            // number is kept so that each zone is a separate pair.
            m_ParamValuePairList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(param, value, formatItemValues));
        }

        public bool Contains(EvderelMsgParam param)
        {
            return m_ParamValuePairList.Find(param) != null;
        }
    }
}
