namespace Lantedor.AccessControl.Utils
{
    /// <summary>Where a measurement was taken: a name for it (a pool, a unit).</summary>
    public class MeasurementSource
    {
        public MeasurementSource(string sourceIdentifier)
        {
            SourceIdentifier = sourceIdentifier;
        }

        public string SourceIdentifier { get; }
    }
}
