/*
 * Typed list of Samsung pairs; Contains returns true whenever Find returns a pair for the
 * parameter.
 */
using UnitDriverBase;

namespace SamsungUnitDriver
{
    internal class SamsungValuePairList : MsgParamValuePairList<SamsungMsgParam, SamsungValuePair>
    {
        public bool Contains(SamsungMsgParam param)
        {
            return (null != this.Find(param));
        }
	}
}
