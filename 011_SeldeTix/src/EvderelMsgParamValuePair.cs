/*
 * Pair whose wire name is the converter's parameter pattern filled by string.Format with the
 * pair's format values; for example, a pattern of Motion.M{0}.Enabled with the value 1 gives
 * Motion.M1.Enabled.
 */
namespace SeldeTix 
{
    using UnitDriverBase;
    
    internal class EvderelMsgParamValuePair : MsgParamValuePair<EvderelMsgParam>
    {
        protected override string GetParamString()
        {
            return string.Format(EvderelParamsConverter.Instance.GetUnformattedParameterString(m_Param), m_FormatItemValues);
        }

        public override string Serialize()
        {
            return GetParamString();
        }
    }
}
