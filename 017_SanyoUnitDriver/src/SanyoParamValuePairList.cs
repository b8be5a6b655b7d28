/*
 * Specializes the generic parameter/value pair types for SanyoMsgParam. A pair renders its string
 * by formatting the converter's template with its format values, and the list's Contains is true
 * when Find returns a match.
 */
using System;
using UnitDriverBase;

namespace SanyoUnitDriver
{
    internal class SanyoMsgParamValuePair : MsgParamValuePair<SanyoMsgParam>
    {
        protected override string GetParamString()
        {
            return String.Format(SanyoParamsConverter.Instance.GetUnformattedParameterString(m_Param), m_FormatItemValues);
        }
    }

    internal class SanyoMsgParamValuePairList : MsgParamValuePairList<SanyoMsgParam, SanyoMsgParamValuePair>
    {
        public bool Contains(SanyoMsgParam param)
        {
            return (Find(param) != null);
        }
    }

    internal class SanyoMsgParamValuePairBuilder : ParamValuePairBuilder<SanyoMsgParam, SanyoMsgParamValuePair>
    {
    }
}
