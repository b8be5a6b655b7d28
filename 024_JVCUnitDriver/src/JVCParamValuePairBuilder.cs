/*
 * Builds a JVC parameter/value pair from a boolean, writing true as "on" and false as "off". Any
 * format item values are kept for filling the parameter's template.
 */
using UnitDriverCommon;
using UnitDriversInterfaces;
using UnitDriverBase;

namespace JVCUnitDriver
{
    public class JVCParamValuePairBuilder : ParamValuePairBuilder<EJVCMsgParam, JVCMsgParamValuePair>
    {
        public static JVCMsgParamValuePair Build(EJVCMsgParam param, bool value, params object[] formatItemValues)
        {
            return new JVCMsgParamValuePair
            {
                Param = param,
                FormatItemValues = formatItemValues,
                Value = value ? "on" : "off"
            };
        }
    }
}
