/*
 * Adds a Contains check that is true whenever Find locates a pair for the parameter.
 */
using UnitDriverBase;

namespace EvmeBex.HttpPageRetriever
{
    class IxvitraMsgValuePairList : MsgParamValuePairList<IxvitraMsgParam, IxvitraMsgParamValuePair>
    {
        public bool Contains(IxvitraMsgParam param)
        {
            return Find(param) != null;
        }
    }
}
