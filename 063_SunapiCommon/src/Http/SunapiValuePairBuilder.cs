using UnitDriverBase;

namespace SunapiCommon.Http
{
    /// <summary>
    /// Converter between <see cref="SunapiMsgParam"/>
    /// and related strings.
    /// </summary>
    public class SunapiValuePairBuilder : ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>
    {
    }
}
