namespace Lantedor.IntrusionDetection.Common
{
    /// <summary>The function of an intrusion input: the sub type of an input-function entity.</summary>
    public enum InputFunctionType : byte
    {
        None = 0,
        Sensor = 1,
    }
}
