namespace SeldeTix
{
    using UnitDriverBase;

    /// <summary>
    /// Closes the generic builder over the Evderel parameter and pair types and adds nothing of its
    /// own.
    /// </summary>
    internal class EvderelParamValuePairBuilder : ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>
    {
    }
}
