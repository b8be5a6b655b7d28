using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;

namespace Lantedor.Sentinel.Common.DataSet.Video
{
    /// <summary>Asks the archivers for pictures of cameras: at instants, or spread over ranges; each of the width asked.</summary>
    public class ThumbnailQuery : IReportQuery, IQuery
    {
        public ThumbnailQuery(bool includeEncrypted)
        {
            IncludeEncrypted = includeEncrypted;
        }

        public bool IncludeEncrypted { get; }

        public Lantedor.Synergis.Common.Enumerations.ReportQueryType ReportQueryType => Lantedor.Synergis.Common.Enumerations.ReportQueryType.Thumbnail;

        public Guid UniqueId { get; } = Guid.NewGuid();

        public List<Request> Requests { get; } = new List<Request>();

        public void AddTimestamp(Guid camera, DateTime time, int width)
        {
            Requests.Add(new Request(camera, new DateTimeRange(time, time), 1, width));
        }

        public void AddTimestampRange(Guid camera, DateTimeRange range, int count, int width)
        {
            Requests.Add(new Request(camera, range, count, width));
        }

        public class Request
        {
            public Request(Guid camera, DateTimeRange range, int count, int width)
            {
                Camera = camera;
                Range = range;
                Count = count;
                Width = width;
            }

            public Guid Camera { get; }
            public DateTimeRange Range { get; }
            public int Count { get; }
            public int Width { get; }

            /// <summary>The id the reply's thumbnail rows carry back for this request (054's thumbnail service).</summary>
            public Guid Context { get; set; }
        }

        /// <summary>The requests, as 054's thumbnail service counts them.</summary>
        public List<Request> Timestamps => Requests;

        /// <summary>A picture at an instant whose reply rows carry the context given (054's thumbnail service).</summary>
        public void AddTimestamp(Guid camera, DateTime time, int width, Guid context)
        {
            Requests.Add(new Request(camera, new DateTimeRange(time, time), 1, width) { Context = context });
        }

        /// <summary>A picture at an instant at the picture's own size (a width of 0: no scaling asked; 054's still frames).</summary>
        public void AddTimestamp(Guid camera, DateTime time)
        {
            AddTimestamp(camera, time, 0);
        }
    }
}
