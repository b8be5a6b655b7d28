/*
 * Holds the parameter/value pairs for a wanted camera configuration and checks them against a
 * parsed unit reply. Bool and int values are stored as text ("yes"/"no" and the decimal string)
 * through the string overload of AddValueParam. GetTopConfigurationValues moves pairs from the
 * front of the list into a new comparer, so repeated calls split the list into chunks until
 * HasItems returns false. IsContainedAndMatches then tests one chunk against a response message.
 */
namespace SeldeTix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using UnitDriverBase;

    internal class EvderelConfigurationComparer
    {
        private readonly EvderelMsgValuePairList m_ParamValueList = new EvderelMsgValuePairList();

        public EvderelMsgValuePairList ParamValueList
        {
            get { return m_ParamValueList; }
        }

        public void AddValueParam(EvderelMsgParam param, string value, params object[] format)
        {
            m_ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(param, value, format));
        }

        public void AddValueParam(EvderelMsgParam parameter, bool value, params object[] format)
        {
            this.AddValueParam(parameter, value ? "yes" : "no", format);
        }

        public void AddValueParam(EvderelMsgParam parameter, int value, params object[] format)
        {
            this.AddValueParam(parameter, value.ToString(), format);
        }

        /// <summary>
        /// Falls back to 1 when the parameter is absent or its text is not an integer; for example,
        /// a stored value of "abc" yields 1.
        /// </summary>
        public int GetConfigurationNumericValue(EvderelMsgParam param)
        {
            int configValue;
            if (m_ParamValueList.Contains(param))
            {
                if (int.TryParse(m_ParamValueList.Find(param).Value, out configValue))
                {
                    return configValue;
                }
            }

            return 1;
        }

        public string GetConfigurationValue(EvderelMsgParam param)
        {
            if (m_ParamValueList.Contains(param))
            {
                return m_ParamValueList.Find(param).Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// On success, smallerComparer is replaced with a new comparer holding the moved pairs; on
        /// false it is left untouched. For example, with 7 pairs and a maximum of 5, the first call
        /// moves 5 and the second moves the remaining 2. A third call finds nothing to take and
        /// returns false.
        /// </summary>
        public bool GetTopConfigurationValues(ref EvderelConfigurationComparer smallerComparer, int maxNumberOfItemsToGet)
        {
            int itemToGet = Math.Min(maxNumberOfItemsToGet, m_ParamValueList.Count);

            try
            {
                var topList = m_ParamValueList.GetRange(0, itemToGet);
                if (topList.Count() == 0)
                {
                    return false;
                }

                // The chunk is read before it is removed, so it can still be handed to the new
                // comparer.
                m_ParamValueList.RemoveRange(0, itemToGet);
                smallerComparer = new EvderelConfigurationComparer();
                smallerComparer.ParamValueList.AddRange(topList);
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }

            return true;
        }

        public bool HasItems()
        {
            return m_ParamValueList.Count > 0;
        }

        public bool IsContainedAndMatches(EvderelHttpResponseMsg otherConfig)
        {
            if (otherConfig == null)
            {
                return false;
            }

            // Pairs are looked up by parameter and format values together, so zones such as
            // Motion.M1.Enabled and Motion.M2.Enabled are compared separately. An empty list gives
            // true, because All over no items is true.
            return m_ParamValueList.All(paramValue => ((otherConfig.ParamValuePairList.Find(paramValue.Param, paramValue.FormatItemValues) != null)
                                                       && ((m_ParamValueList.Find(paramValue.Param, paramValue.FormatItemValues) != null))
                                                       && (otherConfig.ParamValuePairList.Find(paramValue.Param, paramValue.FormatItemValues).Value == m_ParamValueList.Find(paramValue.Param, paramValue.FormatItemValues).Value)));
        }
    }
}
