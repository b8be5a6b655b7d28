/*
 * Builds the query of a parameter request: "NumActions" and the pair count, then, for each pair i,
 * "Action_i" and that pair's serialized text, joined with the inherited separators. Before a pair
 * is serialized, its nested value pair is rebuilt with i as a format item.
 */
using System.Text;
using UnitDriverBase;
using UnitDriverCommon;

namespace BaslerUnitDriver
{
    class BaslerParamHttpRequestMsg : BaslerRequestMsg
    {
        public BaslerParamHttpRequestMsg(ConnectParams connectParams)
        {
            m_ValuePairList = new BaslerMsgValuePairList();
            m_connectParams = connectParams;
        }

        public override string Serialize()
        {
            // All pairs are counted, including those without a value.
            int cgiCount = m_ValuePairList.Count; //offset for number of actions
            StringBuilder sb = new StringBuilder(BaslerMsgHelpers.action_count);
            sb.Append(BaslerMsgHelpers.assign_sep).Append(cgiCount);
            int i = 0;
            foreach (BaslerMsgParamValuePair valuePair in m_ValuePairList)
            {
                sb.Append(BaslerMsgHelpers.pair_sep);
                sb.Append(string.Format(BaslerMsgHelpers.action_number, i)).Append(BaslerMsgHelpers.assign_sep);
                if (valuePair.Value != null)
                {
                    // The nested E_BaslerMsg_param pair gets format items i and 0, so its
                    // parameter text uses the same index as "Action_i". It replaces any earlier
                    // nested pair, so repeated serialization gives the same result.
                    valuePair.ValuePair = BaslerParamValuePairBuilder.Build(EBaslerMsgParam.E_BaslerMsg_param, EBaslerMsgAction.Default, valuePair.Value, i, 0);
                }

                sb.Append(valuePair.Serialize());
                i++;
            }
            return sb.ToString();
        }


        public override string RequestPath
        {
            get
            {
                return BaslerMsgHelpers.param_path;
            }
        }

    }
}
