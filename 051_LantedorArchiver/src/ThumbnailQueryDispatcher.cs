namespace Lantedor.Archiver
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.IO;

    using Lantedor.Archiver.Common.Diagnostics;
    using Lantedor.Configuration;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Media.Events;
    using Lantedor.Media.TimeSlicing;
    using Lantedor.Sentinel.Common.DataSet.Video;
    using Lantedor.StreamManagement.Provider.Data;
    using Lantedor.StreamManagement.Provider.Interfaces;
    using Lantedor.Synergis.Common.Interfaces;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

    /// <summary>
    /// Dispatcher of thumbnail image requests.
    /// </summary>
    public class ThumbnailQueryDispatcher : IDisposable
    {
        /// <summary>
        /// The cache sits under this folder plus the database owner, so each owner gets its own
        /// cache directory.
        /// </summary>
        private const string ThumbnailCacheFolder = "ThumbnailCache";
        private readonly ITimeSlicer m_timeSlicer;
        private ArchiverPersistence m_archiverPersistence;
        private bool m_disposed;

        /// <summary>
        /// Gets the thumbnail dispatcher configuration.
        /// </summary>
        public static ThumbnailQueryDispatcherConfiguration Settings => ThumbnailQueryDispatcherConfiguration.Default;

        private ILogger Logger { get; set; }

        #region Constructor/Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailQueryDispatcher" /> class.
        /// </summary>
        /// <param name="config">Database configuration information</param>
        /// <param name="agentGuid">Id of the current agent</param>
        /// <param name="diskPath">Path where the disk stores its data</param>
        /// <param name="queryEnabled">True if video or video caption query operations were enabled</param>
        public ThumbnailQueryDispatcher(IDatabaseConfiguration config, Guid agentGuid, string diskPath, bool queryEnabled)
            : this(config, diskPath, queryEnabled, new ArchiverPersistence(agentGuid))
        {
        }

        /// <summary>
        /// This runs after the chained constructor has connected the persistence, so DatabaseOwner
        /// is read from a connected instance. The slicer that constructor set to null is replaced
        /// here.
        /// </summary>
        internal ThumbnailQueryDispatcher(IDatabaseConfiguration config, string diskPath, bool queryEnabled, ArchiverPersistence persistence)
            : this(config, persistence, null)
        {
            // Only this path sets the field. The other constructor leaves it null, which Dispose
            // allows for.
            this.m_archiverPersistence = persistence;

            string dbOwnerId = this.m_archiverPersistence.DatabaseOwner.ToString();

            string cachePath;
            // Only the empty string falls back to the working directory. A null diskPath reaches
            // Path.Combine, which throws ArgumentNullException.
            if (diskPath != string.Empty)
            {
                // For example, diskPath "D:\Archive" gives "D:\Archive\ThumbnailCache\<owner>".
                cachePath = Path.Combine(diskPath, ThumbnailCacheFolder, dbOwnerId);
            }
            else
            {
                // Environment.CurrentDirectory is the process working directory, which need not be
                // the executable's folder.
                cachePath = Path.Combine(Environment.CurrentDirectory, ThumbnailCacheFolder, dbOwnerId);
            }

            this.m_timeSlicer = new TimeSlicer(cachePath, persistence, queryEnabled);
        }

        /// <summary>
        /// The persistence passed here is connected but not stored, so Dispose never releases it.
        /// The slicer passed in is disposed with this object; if it is null, BeginQuery reports an
        /// error through its async result.
        /// </summary>
        internal ThumbnailQueryDispatcher(IDatabaseConfiguration config, IArchivePersistence persistence, ITimeSlicer timeSlicer)
        {
            this.Logger = GlobalLogManager.CreateInstanceLogger(this, "ThumbnailQueryDispatcher");

            persistence.Connect(config.DatabaseInstance, config.DatabaseName, config.DatabaseUser, config.DatabasePassword);
            this.m_timeSlicer = timeSlicer;
        }

        /// <summary>
        /// Releases all resources used by this <see cref="ThumbnailQueryDispatcher" />.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases all resources used by this <see cref="ThumbnailQueryDispatcher" />.
        /// </summary>
        /// <param name="disposing">Indicates if dispose private members or not.</param>
        protected virtual void Dispose(bool disposing)
        {
            // After the first call, further Dispose calls do nothing.
            if (!this.m_disposed)
            {
                if (disposing)
                {
                    m_timeSlicer?.Dispose();
                    m_archiverPersistence?.Dispose();
                    this.Logger.Dispose();
                }
                this.m_disposed = true;
            }
        }
        #endregion

        #region Query Execution

        /// <summary>
        /// This method contains the operations that will be done asynchronously when the time slicing end.
        /// </summary>
        /// <param name="ar">
        /// An IAsyncResult that represents the status of the time slicing end. It will be an AsyncResult whose InvokeState is
        /// OnSliceAsyncContext.
        /// </param>
        /// <remarks>
        /// The operations that we do will add some thumbnail results for a specific query. When a thumbnail query is done, they
        /// are, a lot of time, stored as one by one query result. Basically, this do "jobs" and add the result to their
        /// respective queries.
        /// To allow the user to know the state of a query and to synchronize query access, the QueryCollection is locked when an
        /// asynchronous part of a query is added or removed, when it is added to the collection or executed.
        /// </remarks>
        private void OnSliceAsyncDone(IAsyncResult ar)
        {
            // A callback that arrives after Dispose is only logged; the slicer is not touched
            // again.
            if (this.m_disposed)
            {
                this.Logger.TraceDebug("OnSliceAsyncDone was called but already disposed.");
                return;
            }

            // AsyncState is the QueryContext handed to BeginSlicing in BeginQuery.
            QueryContext ctx = (QueryContext)ar.AsyncState;
            ThumbnailAsyncQuery query = ctx.Query;

            // All contexts of one BeginQuery share this query object, so the lock serializes
            // AddResult and the completion check across the per-camera callbacks.
            lock (query) // Lock since multiple OnSliceDone can be called at the same time by DataSinkNet (1 callback per camera)
            {
                try
                {
                    // This is called inside the try, so a slicing failure completes the whole
                    // query with that exception.
                    TimeSlicingResults results = this.m_timeSlicer.EndSlicing(ar); // Get time slicing results
                    try
                    {
                        // Each callback overwrites this, so the value comes from whichever
                        // callback ran last.
                        query.LatestFrameTime = results.LatestFrame;

                        // Once one part has failed and completed the query, later callbacks only
                        // log. Their images are still disposed by the finally.
                        if (!query.Success)
                        {
                            TraceEntry traceEntry = new TraceEntry
                            {
                                Message = "Thumbnail query failed.",
                                DetailedMessage = "CameraId= {0}\nResults={1} (Code={2})",
                                DetailedMessageArguments = new object[]
                                {
                                    query.Camera,
                                    results.ErrorDetails != null ? results.ErrorDetails.Details : "null",
                                    (results.ErrorDetails != null ? (ErrorCode)results.ErrorDetails.Code : ErrorCode.Error)
                                }
                            };

                            this.Logger.TraceWarning(traceEntry);
                            return;
                        }

                        // An error for one range still yields a result, keyed at the range start
                        // with a null image, instead of failing the query.
                        if (results.ErrorDetails != null)
                        {
                            // The result contains an optional error message
                            query.AddResult(results.TimeRange.StartTime, (byte[])null, ctx.Context);
                        }
                        else
                        {
                            // No error and no slices counts as a failure of the whole query.
                            // Clearing Success makes the remaining callbacks stop at the check
                            // above.
                            if (results.Slices == null || results.Slices.Count == 0)
                            {
                                query.Success = false;
                                string msg = $"Unexpected result count from TimeSlicer for camera: {query.Camera}";
                                this.Logger.TraceWarning(msg);
                                query.AsyncResult.Complete(new InvalidOperationException(msg));
                                return;
                            }

                            foreach (KeyValuePair<DateTime, Image> result in results.Slices)
                            {
                                query.AddResult(result.Key, result.Value, ctx.Context);
                            }
                        }

                        // Whichever callback first sees IsCompleted completes the async result.
                        // The query was sized with the item count in BeginQuery.
                        if (query.IsCompleted)
                        {
                            query.AsyncResult.Complete(query.Results);
                        }
                    }
                    finally
                    {
                        // Every image is disposed here once the results are added, including on
                        // the early return paths. Whatever AddResult keeps from an Image must be
                        // copied before this point.
                        if (results.Slices != null)
                        {
                            foreach (KeyValuePair<DateTime, Image> image in results.Slices)
                            {
                                if (image.Value != null)
                                    image.Value.Dispose();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including one from EndSlicing or AddResult, marks the query
                    // failed so later callbacks stop at the Success check.
                    this.Logger.TraceWarning(e, "Exception OnSliceAsyncDone");
                    query.Success = false;
                    query.AsyncResult.Complete(e);
                }
            }
        }

        /// <summary>
        /// Begins a asynchronous thumbnail query
        /// </summary>
        /// <param name="camera">the GUID of the camera of which we want thumbnails</param>
        /// <param name="timestamps">The list of timestamps used to query for thumbnails.</param>
        /// <param name="userLevel">User level</param>
        /// <param name="callback">The method to execute when the query is ended, in a listener thread.</param>
        /// <param name="context">A user context that will be passed to the callback.</param>
        /// <returns>An async result</returns>
        /// <remarks> If a thumbnail request must be async cached, the persistence module will be called and might throw an
        /// exception that will be catch and returned in the BeginQueryAsyncResult</remarks>
        public IAsyncResult BeginQuery(Guid camera, List<ThumbnailQueryItem> timestamps, int userLevel, AsyncCallback callback, object context)
        {
            // The result is created before the try, so every error, including a null timestamps
            // list, is returned through it rather than thrown.
            AsyncResult<DataSet> result = new AsyncResult<DataSet>(callback, context);
            try
            {
                if (this.m_timeSlicer == null)
                    throw new InvalidOperationException("The thumbnail generation module was not initialized correctly. Impossible to execute the query.");

                // The expected count is one per item, matching one BeginSlicing call and one
                // callback per item.
                ThumbnailAsyncQuery query = new ThumbnailAsyncQuery(camera, timestamps.Count, result);

                // With no items there is no callback, so the query completes here with its empty results.
                if (timestamps.Count == 0)
                    result.Complete(query.Results);

                foreach (var timestamp in timestamps)
                {
                    // Each item gets its own context so its user Guid tags the results it
                    // produces. If BeginSlicing throws part way, items already started still call
                    // back.
                    QueryContext ctx = new QueryContext(query, timestamp.Context);
                    // Call the time slicing module to generate thumbnails
                    m_timeSlicer.BeginSlicing(camera, userLevel, timestamp.TimestampRange, timestamp.ThumbnailCount, timestamp.Width, OnSliceAsyncDone, ctx, Settings.QueryTimeout, timestamp.IsHighPrecision);
                }
            }
            catch (Exception ex)
            {
                this.Logger.TraceWarning(ex, "Exception in BeginQuery");
                result.Complete(ex);
            }
            return result;
        }

        /// <summary>
        /// End the asynchronous thumbnail query
        /// </summary>
        /// <param name="asyncResult">The asynchronous result returned by BeginQuery</param>
        /// <returns>The query result, if no exception was raised while waiting for it.</returns>
        public DataSet EndQuery(IAsyncResult asyncResult)
        {
            // Only results returned by BeginQuery can be passed here; any other IAsyncResult fails
            // the cast.
            return ((AsyncResult<DataSet>)asyncResult).EndInvoke();
        }
        #endregion

        #region Private Members
        /// <summary>
        /// This class is used to keep the context of each query (a query can have multiple context because the time space could be split)
        /// </summary>
        public class QueryContext
        {
            /// <summary>
            /// Gets or sets The user context for this query.
            /// </summary>
            public Guid Context { get; set; }

            /// <summary>
            /// Gets or sets The Async query linked to this context.
            /// </summary>
            public ThumbnailAsyncQuery Query { get; set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="QueryContext"/> class. QueryContext constructor
            /// </summary>
            /// <param name="query">Async query linked to the context.</param>
            /// <param name="context">User context for this query.</param>
            public QueryContext(ThumbnailAsyncQuery query, Guid context)
            {
                this.Query = query;
                this.Context = context;
            }
        }

        /// <summary>
        /// Configuration settings for the <see cref="ThumbnailQueryDispatcher"/>
        /// </summary>
        [ConfigurationClass(DefaultName = @"thumbnailQueryDispatcher")]
        public class ThumbnailQueryDispatcherConfiguration
        {
            /// <summary>
            /// Gets there current configuration for thumbnailQueryDispatcher.
            /// </summary>
            public static ThumbnailQueryDispatcherConfiguration Default { get; private set; }

            /// <summary>
            /// Gets or sets the edge cases query timeout in milliseconds. Default is 30000
            /// </summary>
            [ConfigurationProperty(DefaultValue = 30000, IsRequired = true)]
            public int QueryTimeout { get; set; }

            /// <summary>
            /// This runs once, on first use of the type, and reads the "Archiver" section.
            /// QueryTimeout is in milliseconds, with 30000 as the default.
            /// </summary>
            static ThumbnailQueryDispatcherConfiguration()
            {
                Default = GlobalConfigurationManager.GetConfigurationSection<ThumbnailQueryDispatcherConfiguration>("Archiver");
            }
        }

        #endregion
    }
}
