// The LPR role's read database as the parking module reaches it (IReadRepository): the role is
// not here, so the host keeps the reads it hands the module in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor;
using Lantedor.LicensePlateManagement.DataSet;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Synergis.Routables.Events;

namespace ParkingHost
{
    /// <summary>
    /// Keeps every read given to Add in two places: as a row of a typed dataset table, and in an
    /// index from internal read id to that row. All the lookups below consult only the index.
    /// </summary>
    public class ReadStore : IReadRepository
    {
        private readonly AutoVuDataSet m_reads = new AutoVuDataSet();
        private readonly Dictionary<long, AutoVuDataSet.ReadsRow> m_byId = new Dictionary<long, AutoVuDataSet.ReadsRow>();

        public void Add(LprReadEvent read)
        {
            var row = (AutoVuDataSet.ReadsRow)m_reads.Reads.NewRow();
            row.ReadId = read.Id;
            row.LprCameraDeviceId = read.DeviceId;
            row.UnitId = read.UnitId;
            row.Plate = read.Plate?.Value;
            row.PlateState = read.Plate?.State;
            row.TimestampUtc = read.Timestamp;
            row.TimestampUtcImported = read.TimestampUtcImported;
            row.ContextThumbnailImage = read.ContextThumbnailImage;
            row.LprThumbnailImage = read.LprThumbnailImage;
            row.IsProtected = false;
            m_reads.Reads.AddReadsRow(row);
            // The row carries the same internal id that keys m_byId.
            Lantedor.ParkingManagement.Extensions.ReadsRowExtension.SetInternalId(row, read.InternalId);
            // A second read with the same internal id replaces the index entry, while its earlier
            // row stays in the table.
            lock (m_byId) m_byId[read.InternalId] = row;
        }

        public Task<List<AutoVuDataSet.ReadsRow>> GetReadsByIdsAsync(IEnumerable<long> internalReadIds, RetrieveImagesOptions imageOptions = RetrieveImagesOptions.None, int maxResultsWithImages = 0)
        {
            // Ids missing from the index are skipped, and the rest keep their order. Asking for
            // [1001, 9] when only 1001 is stored returns one row.
            lock (m_byId)
                return Task.FromResult(internalReadIds.Where(m_byId.ContainsKey).Select(id => m_byId[id]).ToList());
        }

        public Task<List<long>> GetReadIdsForPlateFilteringAsync(IEnumerable<string> plates, bool partialMatch, DateTimeRange timeRange)
        {
            // Exact matching compares the whole plate. Partial matching looks for the given text
            // inside it, with a missing plate counted as empty, so ABC finds XABC1. An empty plate
            // list yields an empty result.
            lock (m_byId)
                return Task.FromResult(m_byId.Where(r => plates.Any(p => partialMatch ? (r.Value.Plate ?? "").Contains(p) : r.Value.Plate == p))
                                             .Select(r => r.Key).ToList());
        }

        public Task<ReadImage> GetReadImageByIdAsync(long internalReadId, RetrieveImagesOptions imageOptions)
        {
            // An unknown id yields null.
            lock (m_byId)
                return Task.FromResult(m_byId.TryGetValue(internalReadId, out var row)
                    ? new ReadImage { ContextImage = row.ContextThumbnailImage, LprImage = row.LprThumbnailImage }
                    : null);
        }
    }
}
