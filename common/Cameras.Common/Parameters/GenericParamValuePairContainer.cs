using System;
using System.Collections.Generic;
using System.Linq;

namespace Cameras.Common.Parameters
{
    /// <summary>
    /// The list of pairs a message or a capability carries. A parameter may stand more than once
    /// with different numbers; the look-ups by parameter alone take its first pair.
    /// </summary>
    [Serializable]
    public abstract class GenericParamValuePairContainer<TParamValuePair, TParameterTypeEnum> : List<TParamValuePair>
        where TParamValuePair : GenericParamValuePair<TParameterTypeEnum>
        where TParameterTypeEnum : struct, IConvertible, IComparable
    {
        protected abstract TParamValuePair CreateNewPair(TParameterTypeEnum type, string value);

        public TParamValuePair this[TParameterTypeEnum type]
        {
            get { return GetPairOfType(type); }
        }

        public TParamValuePair GetPairOfType(TParameterTypeEnum type)
        {
            return this.FirstOrDefault(pair => pair.ParamEnum.Equals(type));
        }

        public bool ContainsKey(TParameterTypeEnum type)
        {
            return GetPairOfType(type) != null;
        }

        public bool Contains(TParameterTypeEnum type)
        {
            return ContainsKey(type);
        }

        public bool TryGetValue(TParameterTypeEnum type, out TParamValuePair pair)
        {
            pair = GetPairOfType(type);
            return pair != null;
        }

        public bool ContainsSameEnumAndNumber(TParamValuePair other)
        {
            return this.Any(pair => pair.ParamEnum.Equals(other.ParamEnum) && pair.NumSpecified == other.NumSpecified && (!pair.NumSpecified || pair.Num == other.Num));
        }

        /// <summary>
        /// Adds a copy of each of the source's pairs, so that later changes to either list do not
        /// reach the other.
        /// </summary>
        public void DeepCopyFrom(IEnumerable<TParamValuePair> source)
        {
            foreach (var pair in source)
            {
                Add((TParamValuePair)pair.Clone());
            }
        }

        /// <summary>
        /// Sets the value of the parameter's first pair, or adds a pair when there is none.
        /// </summary>
        public TParamValuePair UpdateOrAdd(TParameterTypeEnum type, object value)
        {
            var text = GenericParamValuePair<TParameterTypeEnum>.ToText(value);
            var pair = GetPairOfType(type);
            if (pair == null)
            {
                pair = CreateNewPair(type, text);
                Add(pair);
            }
            else
            {
                pair.Value = text;
            }
            return pair;
        }
    

        /// <summary>
        /// The value of the parameter's first pair, or null when there is none.
        /// </summary>
        public string GetValue(TParameterTypeEnum type)
        {
            var pair = GetPairOfType(type);
            return pair == null ? null : pair.Value;
        }

        /// <summary>
        /// A value that holds a comma-separated list ("h264,mpeg4"), split into its items; false and null when
        /// the parameter is not there.
        /// </summary>
        public bool TryGetValueList(TParameterTypeEnum type, out List<string> values)
        {
            var pair = GetPairOfType(type);
            values = pair == null || pair.Value == null ? null : pair.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(item => item.Trim()).ToList();
            return values != null;
        }

        /// <summary>
        /// True when the parameter is there, reads as a bool and passes the check.
        /// </summary>
        public bool CheckParameter(TParameterTypeEnum type, Func<bool, bool> check)
        {
            var pair = GetPairOfType(type);
            var value = false;
            return pair != null && pair.TryGetBoolValue(ref value) && check(value);
        }

        /// <summary>
        /// True when the parameter is there, reads as an integer and passes the check.
        /// </summary>
        public bool CheckParameter(TParameterTypeEnum type, Func<int, bool> check)
        {
            var pair = GetPairOfType(type);
            var value = 0;
            return pair != null && pair.TryGetIntValue(ref value) && check(value);
        }

        /// <summary>
        /// True when the parameter is there with a value that passes the check.
        /// </summary>
        public bool CheckParameter(TParameterTypeEnum type, Func<string, bool> check)
        {
            var pair = GetPairOfType(type);
            return pair != null && pair.Value != null && check(pair.Value);
        }

        /// <summary>
        /// Removes every pair of the given parameters; returns how many went.
        /// </summary>
        public int RemoveAll(params TParameterTypeEnum[] types)
        {
            return RemoveAll(pair => types.Contains(pair.ParamEnum));
        }
    }
}
