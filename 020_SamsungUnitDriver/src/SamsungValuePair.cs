/*
 * One Samsung parameter whose name text comes from the shared converter table and which serializes
 * as "name" or "name=value".
 */
using UnitDriverBase;
using UnitDriverCommon;

namespace SamsungUnitDriver
{
    internal class SamsungValuePair : MsgParamValuePair<SamsungMsgParam>
    {
        #region Methods
        protected override string GetParamString()
        {
            // The table text is filled with m_FormatItemValues; plain names like "pan" have no
            // placeholders, so the format items leave them unchanged.
            return string.Format(SamsungParamsConverter.Instance.GetUnformattedParameterString(m_Param), m_FormatItemValues);
        }

        public override string Serialize()
        {
            string serializedString = GetParamString();

            // A null or empty value leaves only the name: Query with no value serializes as
            // "query".
            if (!string.IsNullOrEmpty(m_Value))
            {
                serializedString += "=";
                serializedString += m_Value;
            }

            return serializedString;
        }
        #endregion
    }
}
