using System;
using UnitDriverBase;

namespace SunapiCommon.Http
{
    /// <summary>
    /// Sunapi HTTP request and response message parameter-value pair.
    /// </summary>
    public class SunapiValuePair : MsgParamValuePair<SunapiMsgParam>
    {
        #region Public methods

        /// <summary>
        /// Constructs a string for the URL request query using SUNAPI format in the form "parameter=value".
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            // An empty or null value serialises as the bare key without "=". For example, a key
            // with value "1" gives "key=1".
            string valuePair = this.GetParamString();
            if (!string.IsNullOrEmpty(this.m_Value))
            {
                valuePair += "=";
                valuePair += this.m_Value;
            }
            return valuePair;
        }

        #endregion

        #region Protected functions

        /// <summary>
        /// Returns unit string according to <see cref="SunapiMsgParam"/> mapping.
        /// </summary>
        /// <returns></returns>
        protected override string GetParamString()
        {
            // The mapped key acts as a format string, so its placeholders must match the number of
            // stored format items, or String.Format throws.
            return String.Format(SunapiParamsMap.Instance.GetUnitString(this.m_Param), this.m_FormatItemValues);
        }
        #endregion
    }
}
