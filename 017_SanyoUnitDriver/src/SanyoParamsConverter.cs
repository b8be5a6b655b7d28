/*
 * Maps each SanyoMsgParam to its parameter string through a single shared converter. The static
 * constructor builds it and runs Init before any code can read Instance. Init registers four
 * mappings, all under ParameterType.Unknown, covering the MAC address and the cookie's name and
 * value.
 */
using UnitDriverBase;
using UnitDriverCommon;

namespace SanyoUnitDriver
{
    internal sealed class SanyoParamsConverter :
        ParamsConverter<SanyoMsgParam, SanyoMsgParamValuePair, SanyoMsgParamValuePairList>
    {
        public static readonly SanyoParamsConverter Instance;

        // Initialize the variable
        static SanyoParamsConverter()
        {
            Instance = new SanyoParamsConverter();
            Instance.Init();
        }

        protected override void Init()
        {
            #region Main
            Add(ParameterType.Unknown, SanyoMsgParam.Unknown, "");
            #endregion

            #region Specific
            Add(ParameterType.Unknown, SanyoMsgParam.MacAddress, "mac");
            Add(ParameterType.Unknown, SanyoMsgParam.CookieName, "Name");
            Add(ParameterType.Unknown, SanyoMsgParam.CookieValue, "Value");
            #endregion
        }
    }
}
