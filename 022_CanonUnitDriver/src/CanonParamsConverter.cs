/*
 * Maps generic parameter types to Canon parameters, each with a unit format string and converter
 * methods in both directions. The single Instance is built and filled by the static constructor,
 * so Init runs once, before the first use of Instance.
 */
using UnitDriverBase;
using UnitDriverCommon;

namespace CanonUnitDriver
{
    class CanonParamsConverter : ParamsConverter<CanonMsgParam, CanonMsgParamValuePair, CanonMsgValuePairList>
    {
        public static readonly CanonParamsConverter Instance;

        static CanonParamsConverter()
        {
            Instance = new CanonParamsConverter();
            Instance.Init();
        }

        #region Overrides of ParamsConverter
        protected override void Init()
        {
            Add(ParameterType.PARAM_UNKNOWN, CanonMsgParam.Unknown, @"", null);
            // The "{0}" in the format string is filled with the pair's format item when the
            // parameter is serialized.
            Add(ParameterType.EncoderVariableBitRate, CanonMsgParam.UseConstantBitRate, @"dh00-{0}", ConvertBitRateModeToUnit, ConvertBitRateModeToExt);
        }
        #endregion

        private CanonMsgParamValuePair ConvertBitRateModeToUnit(ParamValuePair extPair, EntityCaps caps, CanonMsgValuePairList valuePairList)
        {
            bool useConstantBitRate;
            // The pair is the stream's EncoderVariableBitRate: only a value that parses as true
            // gives "0", variable; a null, unparsable or false value gives "1", constant.
            string unitValue = bool.TryParse(extPair.Value, out useConstantBitRate) && useConstantBitRate ? @"0" : @"1"; // 0 = variableBitRate, 1 = constantBitRate (as CanonUnit.GetBitRateConfig reads it)

            // extPair.Num is passed as Build's extra argument, the same slot the parser fills from
            // the suffix of a reply key.
            return CanonParamValuePairBuilder.Build(CanonMsgParam.UseConstantBitRate, unitValue, extPair.Num);
        }

        private ParamValuePair ConvertBitRateModeToExt(CanonMsgParamValuePair sourcePair, EntityCaps caps)
        {
            // Only an exact "0" maps back to true. "1", null or any other value gives false, which
            // is the reverse of the mapping to the unit.
            string extValue = sourcePair.Value == @"0" ? bool.TrueString : bool.FalseString; // 0 = variableBitRate, 1 = constantBitRate
            return new ParamValuePair(ParameterType.EncoderVariableBitRate, extValue);
        }
    }    // CanonParamsConverter
}
