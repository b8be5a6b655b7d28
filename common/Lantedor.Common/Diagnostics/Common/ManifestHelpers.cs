// Written from its callers in 051.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantedor.Diagnostics.Common.Interfaces;

namespace Lantedor.Diagnostics.Common
{
    public static class ManifestHelpers
    {
        /// <summary>One data point for each file under the folder (none when it does not exist).</summary>
        public static IEnumerable<IDataPoint> GetDataPointsFromFolder(string folder, string group, DataType dataType, CollectorInfo collector)
        {
            if (!System.IO.Directory.Exists(folder))
            {
                return Enumerable.Empty<IDataPoint>();
            }
            return System.IO.Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(f => (IDataPoint)new DataPoint(f, group, dataType, collector)).ToList();
        }

        /// <summary>
        /// One data point for each file in the folder, or under it when <paramref name="recursive"/>;
        /// empty files only when <paramref name="includeEmptyFiles"/>. None when the folder does not exist.
        /// </summary>
        public static IEnumerable<IDataPoint> GetDataPointsFromFolder(string folder, string group, DataType dataType, CollectorInfo collector,
            bool recursive, ManifestType manifestType, bool includeEmptyFiles)
        {
            if (!System.IO.Directory.Exists(folder))
            {
                return Enumerable.Empty<IDataPoint>();
            }
            return System.IO.Directory.GetFiles(folder, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                .Where(f => includeEmptyFiles || new FileInfo(f).Length > 0)
                .Select(f => (IDataPoint)new DataPoint(f, group, dataType, collector)).ToList();
        }
    }
}
