namespace UnitDriverCommon
{
    /// <summary>
    /// The numbered form of an answered pair (one value of a list, e.g. the n-th recording's start
    /// and stop), as 021's playback query builds it.
    /// </summary>
    public partial class ParamValuePairResponse
    {
        public ParamValuePairResponse(ParameterType param, int num, string value) : base(param, num, value)
        {
            valueStatusField = ValueStatus.OK;
        }
    }
}
