/*
 * Renders a parameter's name by filling its unformatted template from the converter with the
 * pair's format item values.
 */
using UnitDriverBase;
namespace JVCUnitDriver
{
    public class JVCMsgParamValuePair : MsgParamValuePair<EJVCMsgParam>
    {
        protected override string GetParamString()
        {
            return string.Format(JVCParamsConverter.instance.GetUnformattedParameterString(m_Param), FormatItemValues);
        }
    }
}
