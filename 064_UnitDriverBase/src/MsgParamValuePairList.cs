using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnitDriverBase
{
    /// <summary>
    /// The pairs of one device message, in the order they go on the wire.
    /// </summary>
    public class MsgParamValuePairList<TMsgParam, TPair> : List<TPair>
        where TMsgParam : struct
        where TPair : MsgParamValuePair<TMsgParam>
    {
        /// <summary>
        /// The first pair of the parameter, or null.
        /// </summary>
        public TPair Find(TMsgParam param)
        {
            return this.FirstOrDefault(pair => pair.Param.Equals(param));
        }

        /// <summary>
        /// The first pair of the parameter whose format items read the same (3 and "3" match), or null: the pair
        /// of one channel, zone or stream among the pairs of one parameter.
        /// </summary>
        public TPair Find(TMsgParam param, params object[] formatItemValues)
        {
            var wanted = ItemTexts(formatItemValues);
            return this.FirstOrDefault(pair => pair.Param.Equals(param) && ItemTexts(pair.FormatItemValues).SequenceEqual(wanted));
        }

        public List<TPair> FindAll(TMsgParam param)
        {
            return FindAll(pair => pair.Param.Equals(param));
        }

        /// <summary>
        /// The value of the parameter's first pair, or null when the list has none.
        /// </summary>
        public string GetValue(TMsgParam param)
        {
            var pair = Find(param);
            return pair == null ? null : pair.Value;
        }

        /// <summary>
        /// Puts the pair in place of the first pair of its parameter, or adds it when there is none.
        /// </summary>
        public void UpdateOrAdd(TPair pair)
        {
            var index = FindIndex(existing => existing.Param.Equals(pair.Param));
            if (index < 0)
            {
                Add(pair);
            }
            else
            {
                this[index] = pair;
            }
        }

        private static IEnumerable<string> ItemTexts(object[] formatItemValues)
        {
            return (formatItemValues ?? new object[0]).Select(item => Convert.ToString(item, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The pairs as a query string: each pair serialized, joined by '&amp;'.
        /// </summary>
        public virtual string Serialize()
        {
            return string.Join("&", this.Select(pair => pair.Serialize()));
        }
    }
}
