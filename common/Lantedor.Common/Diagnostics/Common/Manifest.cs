// Written from its callers in 051: the list of the files a diagnostic tool collected.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Diagnostics.Common.Interfaces;

namespace Lantedor.Diagnostics.Common
{
    public class Manifest
    {
        private readonly List<IDataPoint> m_dataPoints = new List<IDataPoint>();

        public IReadOnlyList<IDataPoint> DataPoints => m_dataPoints;

        /// <summary>Whose files the manifest lists.</summary>
        public ManifestType Type { get; set; }

        /// <summary>Adds the other manifest's data points to this one's.</summary>
        public void MergeManifestFiles(Manifest other)
        {
            if (other != null && !ReferenceEquals(other, this))
                m_dataPoints.AddRange(other.DataPoints);
        }

        public void AddMany(IEnumerable<IDataPoint> dataPoints)
        {
            m_dataPoints.AddRange(dataPoints);
        }

        /// <summary>Puts every data point whose file lies under the folder into the named group.</summary>
        public void UpdateMultipleDataPoints(string folder, string group)
        {
            foreach (var point in m_dataPoints.Where(p => p.Path != null && p.Path.StartsWith(folder, StringComparison.OrdinalIgnoreCase)))
            {
                point.Group = group;
            }
        }
    }
}
