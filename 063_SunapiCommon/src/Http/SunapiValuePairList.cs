using System.Collections.Generic;
using UnitDriverBase;

namespace SunapiCommon.Http
{
    /// <summary>
    /// List of Sunapi HTTP request or response message parameter-value pairs.
    /// </summary>
    public class SunapiValuePairList : MsgParamValuePairList<SunapiMsgParam, SunapiValuePair>
    {
        /// <summary>
        /// Checks if param exists in <see cref="SunapiValuePair"/> list.
        /// </summary>
        /// <param name="param"><see cref="SunapiMsgParam"/> parameter to check if it exists.</param>
        /// <returns>True if param exists, false otherwise.</returns>
        public bool Contains(SunapiMsgParam param)
        {
            // This relies on Find returning null when no pair with this param is present.
            return Find(param) != null;
        }
    }
}
