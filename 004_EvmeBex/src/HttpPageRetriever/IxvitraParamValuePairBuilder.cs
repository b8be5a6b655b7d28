/*
 * Gives the generic pair builder for Ixvitra parameters and pairs a short alias and a named type.
 */
using MsgParamValuePairBuilder = UnitDriverBase.ParamValuePairBuilder<EvmeBex.HttpPageRetriever.IxvitraMsgParam, EvmeBex.HttpPageRetriever.IxvitraMsgParamValuePair>;

namespace EvmeBex.HttpPageRetriever
{
    internal class IxvitraParamValuePairBuilder : MsgParamValuePairBuilder
    {
    }
}
