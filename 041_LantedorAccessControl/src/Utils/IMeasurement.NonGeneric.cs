namespace Lantedor.AccessControl.Utils
{
    /// <summary>A measurement of any value domain, as the measurement streams merge them.</summary>
    public interface IMeasurement
    {
    }
}
