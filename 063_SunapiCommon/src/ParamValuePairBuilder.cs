using SunapiCommon.Http;
using UnitDriverBase;

namespace SunapiCommon
{
    /// <summary>
    /// The Sunapi pair builder that SunapiHelpers calls without type arguments: 064's builder
    /// closed over SunapiMsgParam and SunapiValuePair.
    /// </summary>
    public static class ParamValuePairBuilder
    {
        public static SunapiValuePair Build(SunapiMsgParam param, object value, params object[] formatItemValues)
        {
            return ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(param, value, formatItemValues);
        }
    }
}
