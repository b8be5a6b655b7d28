/*
 * Fetches one thumbnail image for a camera through a report query. Parameters carry a camera, a
 * width and either one instant or a time range. The agent turns them into a thumbnail query and
 * merges every returned thumbnail table into one. It then returns the first row that has image
 * data, together with its timestamp, or null when no row has image data.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Platform.Common;
using Lantedor.Sentinel.Common.DataSet.Video;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.AsyncResults;
using ThumbnailDataSet = Lantedor.Sentinel.Common.DataSet.ThumbnailDataSet;

namespace Lantedor.Media.Gateway.Agent
{
    internal class ThumbnailGenerationParameters
    {
        public Guid CameraGuid { get; }
        public DateTime StartTime { get; }
        public DateTime EndTime { get; }
        public int ThumbnailWidth { get; }

        public ThumbnailGenerationParameters(Guid cameraGuid, DateTime startTime, int thumbnailWidth)
        {
            CameraGuid = cameraGuid;
            StartTime = startTime;
            // The single-instant constructor makes EndTime equal StartTime, which
            // GenerateThumbnail reads as a request for one timestamp rather than a range.
            EndTime = startTime;
            ThumbnailWidth = thumbnailWidth;
        }

        public ThumbnailGenerationParameters(Guid cameraGuid, DateTime startTime, DateTime endTime, int thumbnailWidth)
        {
            CameraGuid = cameraGuid;
            StartTime = startTime;
            EndTime = endTime;
            ThumbnailWidth = thumbnailWidth;
        }
    }

    internal class ThumbnailsGenerationAgent : IRestThumbnailsListener
    {
        private readonly IMediaGatewayAgentProxy m_proxy;

        public ThumbnailsGenerationAgent(IMediaGatewayAgentProxy proxy)
        {
            m_proxy = proxy;
        }

        public async Task<Tuple<byte[], DateTime>> GenerateThumbnail(ThumbnailGenerationParameters parameters, Guid authenticatedUser)
        {
            var query = new ThumbnailQuery(false);

            // Equal bounds choose a point query. For example, a start and end both at 12:00 ask
            // for the frame at that instant, while any other pair becomes a range query.
            if (parameters.StartTime == parameters.EndTime)
            {
                query.AddTimestamp(parameters.CameraGuid, parameters.StartTime, parameters.ThumbnailWidth);
            }
            else
            {
                query.AddTimestampRange(parameters.CameraGuid, new DateTimeRange(parameters.StartTime, parameters.EndTime), 1, parameters.ThumbnailWidth);
            }

            var asyncReportQueryResult = await m_proxy.ReportQueryAsync(query);
            using (var ds = new ThumbnailDataSet.ThumbnailsDataTable())
            {
                foreach (var e in asyncReportQueryResult.Results)
                {
                    // Results that are not thumbnail data sets are ignored, so an empty or
                    // unrelated result set leads to a null return.
                    var thumbnails = e.Result as ThumbnailDataSet;
                    if (thumbnails != null)
                    {
                        ds.Merge(thumbnails.Thumbnails);
                    }
                }
                var thumbnailRow = ds.Rows.Cast<ThumbnailDataSet.ThumbnailsRow>().Where(row => row != null && !row.IsThumbnailNull()).FirstOrDefault();
                return thumbnailRow != null ? new Tuple<byte[], DateTime>(thumbnailRow.Thumbnail, thumbnailRow.Timestamp) : null;
            }
        }
    }
}
