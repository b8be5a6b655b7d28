using System;

namespace UnitDriverCommon
{
    /// <summary>
    /// The pair half of ParamValuePairResponse: a pair answered with a status, so that it can stand
    /// wherever a ParamValuePair is declared (ParamValuePair's XmlInclude).
    /// </summary>
    public partial class ParamValuePairResponse : ParamValuePair
    {
        public ParamValuePairResponse()
        {
            valueStatusField = ValueStatus.OK;
        }

        public ParamValuePairResponse(ParameterType param, string value) : base(param, value)
        {
            valueStatusField = ValueStatus.OK;
        }
    }
}
