// Written from its callers in 045 (the LPR role's read database, handed to the parking module).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.Sentinel.Common.DataSet;

namespace Lantedor.LicensePlateManagement.DataSet
{
    public interface IReadRepository
    {
        /// <summary>The reads with these internal ids, with their images as asked, at most <paramref name="maxResultsWithImages"/> with images.</summary>
        Task<List<AutoVuDataSet.ReadsRow>> GetReadsByIdsAsync(IEnumerable<long> internalReadIds, RetrieveImagesOptions imageOptions = RetrieveImagesOptions.None, int maxResultsWithImages = 0);

        /// <summary>The images of one read; null when the read is unknown.</summary>
        Task<ReadImage> GetReadImageByIdAsync(long internalReadId, RetrieveImagesOptions imageOptions);

        /// <summary>The internal ids of the reads of these plates (or of plates holding them, with partial match) in the time range.</summary>
        Task<List<long>> GetReadIdsForPlateFilteringAsync(IEnumerable<string> plates, bool partialMatch, DateTimeRange timeRange);
    }
}
