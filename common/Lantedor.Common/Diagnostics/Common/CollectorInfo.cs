// Written from its callers in 051.
namespace Lantedor.Diagnostics.Common
{
    /// <summary>Which diagnostic tool collected a data point.</summary>
    public class CollectorInfo
    {
        public CollectorInfo(string name, string collectorName)
        {
            Name = name;
            CollectorName = collectorName;
        }

        public string Name { get; }
        public string CollectorName { get; }
    }
}
