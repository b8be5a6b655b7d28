/*
 * Generic pair builder bound to Samsung types; SamsungHttpResponseMsg uses it to create each pair.
 */
using UnitDriverBase;

namespace SamsungUnitDriver
{
    internal class SamsungValuePairBuilder : ParamValuePairBuilder<SamsungMsgParam, SamsungValuePair>
    {
    }
}
