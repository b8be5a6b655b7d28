/*
 * Closes the generic pair builder over Cisco parameters and pair type, used to create each parsed
 * pair.
 */
namespace CiscoUnitDriver.HttpPageRetriever
{
    using UnitDriverBase;

    public class CiscoParamValuePairBuilder : ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>
    {
    }
}
