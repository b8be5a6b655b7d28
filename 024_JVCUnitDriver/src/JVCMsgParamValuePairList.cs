/*
 * Typed list of JVC parameter/value pairs that adds nothing to its generic base.
 */
using UnitDriverBase;

namespace JVCUnitDriver
{
    public class JVCMsgParamValuePairList : MsgParamValuePairList<EJVCMsgParam, JVCMsgParamValuePair>
    {
    }
}
