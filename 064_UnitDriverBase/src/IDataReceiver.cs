using UnitDriverCommon;

namespace UnitDriverBase
{
    /// <summary>
    /// A stream data source configured by the driver's own parameters.
    /// </summary>
    public interface IDataReceiver : IGenericDataReceiver<ParamValuePairContainer, ParamValuePair, ParameterType>
    {
    }
}
