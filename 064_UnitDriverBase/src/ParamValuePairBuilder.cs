using System;
using System.Globalization;

namespace UnitDriverBase
{
    /// <summary>
    /// Makes a device's message pairs; drivers close it over their own parameter and pair types.
    /// </summary>
    public class ParamValuePairBuilder<TMsgParam, TPair>
        where TMsgParam : struct
        where TPair : MsgParamValuePair<TMsgParam>, new()
    {
        /// <summary>
        /// A pair whose value is written in the invariant culture (so 2.5 stays "2.5" and true is "True"); the
        /// format items fill the placeholders of the parameter's name.
        /// </summary>
        public static TPair Build(TMsgParam param, object value, params object[] formatItemValues)
        {
            var pair = BuildValueless(param, formatItemValues);
            pair.Value = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            return pair;
        }

        /// <summary>
        /// A pair that goes as its name alone, as a device reads a request for one value.
        /// </summary>
        public static TPair BuildValueless(TMsgParam param, params object[] formatItemValues)
        {
            return new TPair { Param = param, FormatItemValues = formatItemValues };
        }
    }
}
