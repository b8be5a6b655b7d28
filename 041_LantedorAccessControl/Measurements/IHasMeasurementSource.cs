namespace Lantedor.AccessControl.Utils
{
    /// <summary>A measurement that tells where it was taken (a counter instance of its own).</summary>
    public interface IHasMeasurementSource : IMeasurement
    {
        MeasurementSource MeasurementSource { get; }
    }
}
