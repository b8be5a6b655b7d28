/*
 * A pair serializes by filling the converter's format string for its parameter with its format
 * item values, e.g. "{0}" replaced by the first value.
 */
using UnitDriverBase;

namespace CanonUnitDriver
{
    class CanonParamValuePairBuilder : ParamValuePairBuilder<CanonMsgParam, CanonMsgParamValuePair> { }

    class CanonMsgParamValuePair : MsgParamValuePair<CanonMsgParam>
    {
        public override string Serialize() { return GetParamString(); }
        protected override string GetParamString() { return string.Format(CanonParamsConverter.Instance.GetUnformattedParameterString(m_Param), m_FormatItemValues); }
    }   // CanonMsgParamValuePair
}
