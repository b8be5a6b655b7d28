// Written from its callers in 051 (ManifestHelpers builds these).
using Lantedor.Diagnostics.Common.Interfaces;

namespace Lantedor.Diagnostics.Common
{
    public class DataPoint : IDataPoint
    {
        /// <summary>
        /// No argument is checked, so null path, group or collector values are stored as given.
        /// </summary>
        public DataPoint(string path, string group, DataType dataType, CollectorInfo collector)
        {
            Path = path;
            Group = group;
            DataType = dataType;
            Collector = collector;
        }

        public string Path { get; set; }
        public string Group { get; set; }
        /// <summary>
        /// DataType and Collector are get-only and fixed by the constructor, while Path and Group
        /// stay settable, so a point can be renamed or regrouped after it is built.
        /// </summary>
        public DataType DataType { get; }
        public CollectorInfo Collector { get; }
    }
}
