/*
 * Formats a parameter by filling the converter's unformatted string for it with this pair's format
 * values.
 */
using UnitDriverBase;
using UnitDriverCommon;

namespace EvmeBex.HttpPageRetriever
{
    class IxvitraMsgParamValuePair : MsgParamValuePair<IxvitraMsgParam>
    {
        public override string Serialize()
        {
            return GetParamString();
        }

        protected override string GetParamString()
        {
            // For MacAddress the template "macAddress" has no placeholders, so this yields
            // "macAddress" unchanged.
            return string.Format(IxvitraParamsConverter.Instance.GetUnformattedParameterString(m_Param), m_FormatItemValues);
        }
    }
}
