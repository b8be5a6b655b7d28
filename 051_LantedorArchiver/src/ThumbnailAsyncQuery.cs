/*
 * Collects the thumbnail results of one camera's asynchronous query into a typed data set, and
 * reports completion once the row count reaches the count given at construction. Images passed in
 * are encoded to JPEG bytes and then go through the byte-array overload, so each call adds one
 * row, null thumbnails included. Each row takes the query's camera and whatever LatestFrameTime
 * holds at the time of the call, so that property has to be set before results are added.
 */
using Lantedor.Sentinel.Common.DataSet;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Lantedor.Archiver
{
    #region Class ThumbnailAsyncQuery
    /// <summary>
    /// Class used as state parameter to identify/distinguish asynchronous thumbnail queries.
    /// </summary>
    public class ThumbnailAsyncQuery
    {
        public AsyncResult<DataSet> AsyncResult { get; private set; }
        public Guid Camera { get; private set; }
        /// <summary>
        /// Rows with a null thumbnail count too, and an expected count of zero makes this true
        /// before any result arrives.
        /// </summary>
        public bool IsCompleted { get { return Results.Thumbnails.Count >= ExpectedResultCount; } }
        public ThumbnailDataSet Results { get; private set; }
        public bool Success { get; set; }

        private int ExpectedResultCount { get; set; }
        public DateTime LatestFrameTime { get; set; }

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the ThumbnailAsyncQuery class.
        /// </summary>
        public ThumbnailAsyncQuery(Guid camera, int expectedResultCount, AsyncResult<DataSet> asyncResult)
        {
            Results = new ThumbnailDataSet();
            Camera = camera;
            ExpectedResultCount = expectedResultCount;
            AsyncResult = asyncResult;
            // The query starts out as successful, and nothing in this class sets it false.
            Success = true;
        }
        #endregion

        #region Methods
        public void AddResult(DateTime timestamp, Image thumbnail, Guid context)
        {
            if(thumbnail != null)
            {
                using(MemoryStream ms = new MemoryStream())
                {
                    thumbnail.Save(ms, ImageFormat.Jpeg);
                    AddResult(timestamp, ms.ToArray(), context);
                }
            }
            else
            {
                // The cast picks the byte-array overload, because a bare null would match both
                // overloads and not compile.
                AddResult(timestamp, (byte[])null, context);
            }
        }

        public void AddResult(DateTime timestamp, byte[] thumbnail, Guid context)
        {
            ThumbnailDataSet.ThumbnailsDataTable dt = Results.Thumbnails;
            ThumbnailDataSet.ThumbnailsRow row = dt.NewThumbnailsRow();
            row.Camera = Camera;
            row.Timestamp = timestamp;
            row.Context = context;
            row.LatestFrame = LatestFrameTime;
            dt.AddThumbnailsRow(row);
            row.Thumbnail = thumbnail;
        }
        #endregion
    }
    #endregion
}
