/*
 * Maps each Ixvitra parameter to its string form through one shared instance.
 * IxvitraMsgParamValuePair uses these strings when formatting.
 */
using System;
using UnitDriverBase;
using UnitDriverCommon;

namespace EvmeBex.HttpPageRetriever
{
    class IxvitraParamsConverter : ParamsConverter<IxvitraMsgParam, IxvitraMsgParamValuePair, IxvitraMsgValuePairList>
    {
        public static readonly IxvitraParamsConverter Instance;

        /// <summary>
        /// Filling the table in the static constructor means the entries exist before any code can
        /// read Instance.
        /// </summary>
        static IxvitraParamsConverter()
        {
            Instance = new IxvitraParamsConverter();
            Instance.Init();
        }

        protected override void Init()
        {
            // Unknown maps to an empty string.
            Add(ParameterType.Undefined, IxvitraMsgParam.Unknown, String.Empty);
            Add(ParameterType.Undefined, IxvitraMsgParam.MacAddress, "macAddress");
        }
    }
}
