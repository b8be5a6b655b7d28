/*
 * Fetches camera thumbnails through the datastore's report manager and keeps them in a memory
 * cache, indexed by source and timestamp, backed by JPEG files in a cache folder. Each public call
 * wraps its request in an action object and queues it on one worker thread. OnProcessMessage
 * drains that queue, merges single retrieves into one batched report query unless
 * DisableOptimization is set, and runs the other actions in order. Callers block on a
 * ThumbnailQueryAsyncResult that the worker completes with an image or with null. Logon, logoff
 * and two dispatcher timers queue the scan, clean, clear and periodic refresh work. Initialize
 * must run before any other call, because it sets the proxy, loads the settings and creates the
 * worker thread and the timers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet.Video;
using Lantedor.Synergis.Common.Configuration;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.AsyncResults;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Threading;
using Lantedor.Utils;
using Lantedor.Workspace;
using Lantedor.Workspace.Services;

namespace Lantedor.Epsilon.ModuleVideo.Services
{
    /// <summary>
    /// Thumbnails download and caching service.
    /// </summary>
    public sealed class ThumbnailService : DispatcherObject, IThumbnailService, IService, IWorkspaceExtension, IDisposable, IEventLauncherSynchronize
    {
        /// <summary>
        /// Minutes an item may go without being accessed before a clean removes it. LoadSettings
        /// defaults it to 7 × 24 × 60 = 10080.
        /// </summary>
        public int MaxCacheAging { get; private set; }
        /// <summary>
        /// This is an item count, not a byte size. CleanCacheThumbnailAction compares it with each
        /// item's position in its access-time order.
        /// </summary>
        public int MaxCacheSize { get; private set; }
        /// <summary>
        /// When true, OnProcessMessage runs each single retrieve as its own report query instead of
        /// merging the pending ones into one batch.
        /// </summary>
        public bool DisableOptimization { get; private set; }
        /// <summary>
        /// Seconds between periodic refresh ticks. A value of 0 means no refresh timer, except on
        /// compact installs, where Initialize turns 0 into 30.
        /// </summary>
        public int UpdateThumbnailsInterval { get; private set; }
        /// <summary>
        /// Number of report queries sent since the last logon. OnProxyLogOn resets it and Execute
        /// raises it once per query it sends.
        /// </summary>
        public long QueriesCount { get; private set; }


        #region Service overrides

        /// <summary>
        /// Raised by UpdateAllThumbnailsAction after each refresh slice, from the worker thread
        /// rather than the dispatcher.
        /// </summary>
        public event EventHandler ThumbnailsUpdated
        {
            // Handlers are held in a WeakMulticastDelegate. Each accessor replaces the field with
            // the delegate returned by the combine or remove call.
            add { m_wkeThumbnailsUpdated = WeakMulticastDelegate.CombineUnique(m_wkeThumbnailsUpdated, value); }
            remove { m_wkeThumbnailsUpdated = WeakMulticastDelegate.Remove(m_wkeThumbnailsUpdated, value); }
        }
        #endregion

        /// <summary>             
        /// Initializes a new instance of the ThumbnailService class
        /// </summary>
        public ThumbnailService()
        {
            m_logger = GlobalLogManager.CreateInstanceLogger(this, nameof(ThumbnailService));
        }


        #region IService implementation

        /// <summary>
        /// Initializes the service within the Workspace
        /// </summary>
        /// <param name="workspace">Workspace on which to attach the service</param>
        public void Initialize(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, nameof(workspace));

            // The cast needs the Epsilon workspace interface. Any other IWorkspace implementation
            // makes it throw InvalidCastException.
            Workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;
            Proxy = Workspace.Proxy;
            // Logon queues a folder scan and a clean. Logoff queues a memory-only clear.
            SubscribeProxy();

            // Settings are loaded before the folder is created and before the timers are built,
            // because both use the loaded values.
            LoadSettings();

            LogInfo(string.Format("ThumbnailService folder set to: {0}", CacheFolder));

            try
            {
                // CreateDirectory does nothing if the folder already exists. A failure is only
                // logged, and initialization continues.
                System.IO.Directory.CreateDirectory(CacheFolder);
            }
            catch (Exception ex)
            {
                LogError(string.Format("Unable to create the cache folder ({0})", CacheFolder), ex);
            }

            // Every action runs on this one worker thread. The thread hands the messages it has
            // collected to OnProcessMessage as a Queue.
            m_queueMsgThread = new TQueueMsgThread("ThumbnailService", OnProcessMessage, null);

            if (CleanInterval > 0)
            {
                // Ticks on this service's Dispatcher every CleanInterval minutes, and each tick
                // queues a CleanCacheThumbnailAction. With CleanInterval 0 or less there is no
                // periodic clean, though each logon still queues one.
                m_timerCleanup = new DispatcherTimer(TimeSpan.FromMinutes(CleanInterval), DispatcherPriority.Normal, OnTimerCleanTick, Dispatcher);
            }

            // Compact installs get a 30-second refresh when the configuration leaves the interval
            // at 0.
            if (UpdateThumbnailsInterval == 0 && FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                UpdateThumbnailsInterval = 30;
            }

            // Periodic refresh happens only in the SecurityDesk application. Each tick handles a
            // slice of at most five cameras, as set out in OnTimerUpdateThumbnailsTick.
            if (Workspace.ApplicationType == Lantedor.Synergis.Common.Enumerations.ApplicationType.SecurityDesk && UpdateThumbnailsInterval > 0)
            {
                m_timerUpdateThumbnails = new DispatcherTimer(TimeSpan.FromSeconds(UpdateThumbnailsInterval), DispatcherPriority.Normal, OnTimerUpdateThumbnailsTick, Dispatcher);
            }
        }
        #endregion

        #region IThumbnailService Members

        /// <summary>
        /// Comes from configuration when that value is non-empty. Otherwise it is a Thumbnails
        /// folder under the common application data folder.
        /// </summary>
        public string CacheFolder { get; private set; }
        /// <summary>
        /// Minutes between periodic cleans. LoadSettings defaults it to 30.
        /// </summary>
        public int CleanInterval { get; private set; }
        public bool ClearCache { get; private set; }

        /// <summary>
        /// Queues a retrieve for native cameras only. For an unknown or non-native source it
        /// returns null and queues nothing, so callers must handle a null IAsyncResult. The
        /// callback runs on the worker thread when the action is completed, which may happen inside
        /// a merged batch.
        /// </summary>
        public IAsyncResult BeginRetrieve(ThumbnailKey key, AsyncCallback callback, object state)
        {
            var camera = Proxy.EntityManager.GetEntity<IBOCamera>(key.Source);
            if (camera != null && camera.IsNative)
            {
                RetrieveThumbnailAction action = new RetrieveThumbnailAction(this);
                IAsyncResult ar = action.Initialize(key, callback, state);
                m_queueMsgThread.QueueMessage(action);
                return ar;
            }
            return null;
        }

        /// <summary>
        /// Call this method to end the asynchronous request that you started with the <see cref="IThumbnailService.BeginRetrieve"/> method.
        /// This call will block execution until the request completes, even if you don't pass the request to the <see cref="IThumbnailService.BeginRetrieve"/> method.
        /// </summary>
        /// <param name="ar">IAsyncResult returned by the call to <see cref="IThumbnailService.BeginRetrieve"/></param>
        /// <returns>A BitmapImage containing the thumbnail</returns>
        public ImageSource EndRetrieve(IAsyncResult ar)
        {
            // Any result this service did not create, null included, gives null without waiting.
            ThumbnailQueryAsyncResult result = ar as ThumbnailQueryAsyncResult;
            if (result != null)
            {
                // Blocks until the worker sets IsCompleted. The handle is an AutoResetEvent, so a
                // single wait consumes the signal, and a second wait on the same result does not
                // return.
                ar.AsyncWaitHandle.WaitOne();
                return result.Result;
            }

            return null;
        }

        /// <summary>
        /// Retrieves the thumbnail of a source.
        /// This method is a blocking method (the caller thread will block until the thumbnail is returned).
        /// </summary>
        /// <remarks>
        /// If a request for the same thumbnail has been launched earlier, no request will be sent to the server, the received thumbnail will be provided.
        /// </remarks>
        /// <param name="key">Key uniquely identifying a thumbnail request.</param>
        /// <returns>The thumbnail corresponding to the key if it is received, null otherwise.</returns>
        public ImageSource Retrieve(ThumbnailKey key)
        {
            return Retrieve(key, false);
        }

        /// <summary>
        /// Retrieves the thumbnail of a source.
        /// This method is a blocking method (the caller thread will block until the thumbnail is returned).
        /// </summary>
        /// <remarks>
        /// If a request for the same thumbnail has been launched earlier, no request will be sent to the server, the received thumbnail will be provided.
        /// </remarks>
        /// <param name="key">Key uniquely identifying a thumbnail request.</param>
        /// <param name="localOnly">
        /// If true, the thumbnail is fetched from the local cache only. No remote 
        /// queries will be executed.
        /// </param>
        /// <returns>The thumbnail corresponding to the key if it is received, null otherwise.</returns>
        public ImageSource Retrieve(ThumbnailKey key, bool localOnly)
        {
            // The cached image remains the answer only when localOnly is true or when
            // BeginRetrieve returns null for a non-native camera.
            ImageSource image = null;

            // Reading item.Image touches the item's LastAccessTime, and for an item found by the
            // folder scan it also reads and decodes the file.
            ThumbnailItem item = RetrieveFromCache(key);
            if (item != null)
            {
                image = item.Image;
            }

            if (!localOnly)
            {
                // A retrieve is queued even on a cache hit. For a timestamped key, Execute answers
                // it from the memory cache without a server query, while a UseLatest key always
                // goes to the server. The waited result replaces the cached image even when that
                // result is null.
                ThumbnailQueryAsyncResult result = BeginRetrieve(key, null, null) as ThumbnailQueryAsyncResult;
                if (result != null)
                {
                    result.AsyncWaitHandle.WaitOne();
                    image = result.Result;
                }
            }

            return image;
        }

        public byte[] RetrieveBytes(ThumbnailKey key)
        {
            return RetrieveBytes(key, false);
        }

        /// <summary>
        /// Unlike BeginRetrieve, this queues the action without checking that the camera is native.
        /// It waits for the action to finish, then reads the bytes from the cache rather than from
        /// the action's image. Downloaded items keep their bytes only in their file, so when
        /// UseLocalCache is off the item can be found while its Data is null.
        /// </summary>
        public byte[] RetrieveBytes(ThumbnailKey key, bool cacheOnly)
        {
            if (!cacheOnly)
            {
                RetrieveThumbnailAction action = new RetrieveThumbnailAction(this);
                IAsyncResult ar = action.Initialize(key, null, null);
                m_queueMsgThread.QueueMessage(action);

                if (ar != null)
                {
                    ar.AsyncWaitHandle.WaitOne();
                }
            }

            ThumbnailItem item = RetrieveFromCache(key);
            if (item != null)
            {
                // Data reads the file lazily. A file read error propagates to the caller.
                return item.Data;
            }
            return null;
        }

        public IDictionary<ThumbnailKey, byte[]> RetrieveBytes(IEnumerable<ThumbnailKey> keys)
        {
            return RetrieveBytes(keys, false);
        }
        
        public IDictionary<ThumbnailKey, byte[]> RetrieveBytes(IEnumerable<ThumbnailKey> keys, bool cacheOnly)
        {
            if (keys == null)
            {
                throw new ArgumentNullException();
            }

            // Every key gets its own action and result so that the batch can complete them one at
            // a time. With cacheOnly set, the actions are built only to carry their keys into the
            // lookup loop below.
            var actions = new List<RetrieveThumbnailAction>(keys.Count());
            foreach (ThumbnailKey key in keys)
            {
                RetrieveThumbnailAction action = new RetrieveThumbnailAction(this);
                action.Initialize(key, null, null);
                actions.Add(action);
            }

            if (!cacheOnly)
            {
                // One batched action covers all keys, so the whole set goes out in a single report
                // query. Its own result completes last, when Execute finishes, after every per-key
                // result. That is why this single wait is enough.
                RetrieveThumbnailsAction multiThumbAction = new RetrieveThumbnailsAction(this);
                var multiThumbAr = multiThumbAction.Initialize(actions, null, null);
                m_queueMsgThread.QueueMessage(multiThumbAction);

                if (multiThumbAr != null)
                {
                    multiThumbAr.AsyncWaitHandle.WaitOne();
                }
            }


            // Keys with no cached item are left out, so the dictionary can hold fewer entries than
            // there were keys. An empty key list gives an empty dictionary, after an empty batch
            // has run.
            var result = new Dictionary<ThumbnailKey, byte[]>();
            foreach (RetrieveThumbnailAction action in actions)
            {
                ThumbnailItem item = RetrieveFromCache(action.Key);
                if (item != null)
                {
                    result.Add(action.Key, item.Data);
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// IAsyncResult that the worker thread completes. Complete stores the image and sets
        /// IsCompleted, which signals the event, then calls the callback on the worker thread.
        /// CompletedSynchronously is always false because completion happens only inside queued
        /// actions.
        /// </summary>
        private sealed class ThumbnailQueryAsyncResult : IAsyncResult
        {
            private readonly AutoResetEvent m_sync;
            private bool m_isCompleted;

            #region IAsyncResult Members

            public object AsyncState { get; internal set; }

            public WaitHandle AsyncWaitHandle
            {
                get { return m_sync; }
            }

            public bool CompletedSynchronously
            {
                get { return false; }
            }

            public bool IsCompleted
            {
                get { return m_isCompleted; }
                internal set
                {
                    m_isCompleted = value;
                    if (value)
                    {
                        // Setting IsCompleted to true is what releases a waiter. Setting it to
                        // false does not reset the event.
                        m_sync.Set();
                    }
                }
            }

            public ImageSource Result { get; internal set; }
            #endregion

            internal ThumbnailQueryAsyncResult()
            {
                m_sync = new AutoResetEvent(false);
            }

            /// <summary>
            /// Result is stored before the event is set, so a waiter released by the event reads
            /// the image and not a stale null.
            /// </summary>
            public void Complete(ImageSource result, AsyncCallback callback)
            {
                Result = result;
                IsCompleted = true;
                if (callback != null)
                {
                    callback(this);
                }
            }
        }

        /// <summary>
        /// A unit of work queued on m_queueMsgThread. Execute runs on that thread and reaches the
        /// cache and the settings through the Service back-reference.
        /// </summary>
        private abstract class ThumbnailActionBase
        {
            protected ThumbnailService Service { get; private set; }

            protected ThumbnailActionBase(ThumbnailService service)
            {
                Service = service;
            }

            public abstract void Execute();
        }

        #region RetrieveThumbnailActionBase class

        private abstract class RetrieveThumbnailActionBase : ThumbnailActionBase
        {
            internal ThumbnailQueryAsyncResult AsyncResult { get; private set; }
            internal AsyncCallback Callback { get; private set; }

            protected RetrieveThumbnailActionBase(ThumbnailService service)
                : base(service)
            {
            }

            /// <summary>
            /// Creates the result that Execute later completes. It must be called before the action
            /// is queued, because Execute reads AsyncResult unconditionally.
            /// </summary>
            protected internal IAsyncResult Initialize(AsyncCallback callback, object state)
            {
                Callback = callback;

                AsyncResult = new ThumbnailQueryAsyncResult();
                AsyncResult.AsyncState = state;

                return AsyncResult;
            }
            
            /// <summary>
            /// Resolves a set of single-key actions in three steps. Timestamped keys already in the
            /// memory cache are answered at once and taken out of the set. The remaining keys go
            /// into one ThumbnailQuery, which is sent through the report manager and waited on for
            /// up to Service.Timeout milliseconds. Matching rows become images, which are saved to
            /// disk when UseLocalCache is set, cached unless the key is UseLatest, and used to
            /// complete their actions. Anything still uncompleted at the end, including this
            /// action's own result, gets null.
            /// </summary>
            protected void Execute(ICollection<RetrieveThumbnailAction> actions)
            {
                IDatastoreProxy proxy = Service.Proxy;

                Service.LogInfo(string.Format("Retrieving thumbnails for {0} items", actions.Count));
                ThumbnailQuery query = new ThumbnailQuery(false);

                // Iterates a copy because matched actions are removed from actions inside the
                // loop, and removing from the list being enumerated would make the enumerator
                // throw.
                List<RetrieveThumbnailAction> actionsCopy = new List<RetrieveThumbnailAction>(actions);
                foreach (RetrieveThumbnailAction action in actionsCopy)
                {
                    ThumbnailKey key = action.Key;

                    ThumbnailItem item = null;

                    // UseLatest keys skip the memory cache here and are always put into the query.
                    if (!key.UseLatest)
                    {
                        item = Service.RetrieveFromCache(key);
                    }

                    if (item != null)
                    {
                        ProcessResult(action, item.Image);
                        actions.Remove(action);
                    }
                    else
                    {
                        // Each uncached key adds one timestamp entry at the configured
                        // ThumbnailWidth. With three uncached keys the query carries three
                        // entries.
                        query.AddTimestamp(key.Source, key.Timestamp, Service.ThumbnailWidth, key.Context);
                    }
                }

                // Nothing is sent when every key was cached or when the proxy is logged off. The
                // remaining actions then fall through to the null completion at the end.
                if ((query.Timestamps.Count > 0) && proxy.IsLoggedOn)
                {
                    Service.LogInfo(string.Format("Launching thumbnail query with {0} items", query.Timestamps.Count));
                    Service.QueriesCount++;
                    IAsyncResult ar = proxy.ReportManager.BeginReportQuery(query);
                    if (ar != null)
                    {
                        // WaitOne(int) takes milliseconds. With the default of 15000, a reply
                        // later than 15 seconds is treated as a timeout and its actions get null.
                        if (ar.AsyncWaitHandle.WaitOne(Service.Timeout))
                        {
                            ReportQueryAsyncResult result = proxy.ReportManager.EndReportQuery(ar);
                            // A server-side timeout is only logged, and its actions are completed
                            // with null below.
                            if (result.CompletionResult.Error == ReportError.Timeout)
                            {
                                Service.LogWarning("The query has timed out on the server side.");
                            }
                            else
                            {
                                if ((result != null) &&
                                    (result.Results.Count > 0) &&
                                    (result.Results[0].Result != null) &&
                                    (result.Results[0].Result.Tables.Count > 0))
                                {
                                    // Rows from every ThumbnailDataSet in the reply are merged
                                    // into one table, so a key is matched whichever result holds
                                    // its row.
                                    Lantedor.Sentinel.Common.DataSet.ThumbnailDataSet.ThumbnailsDataTable dataTable =
                                        new Lantedor.Sentinel.Common.DataSet.ThumbnailDataSet.ThumbnailsDataTable();

                                    foreach (ReportQueryResultReceivedEventArgs arg in result.Results)
                                    {
                                        if (arg.Result is Lantedor.Sentinel.Common.DataSet.ThumbnailDataSet)
                                        {
                                            Lantedor.Sentinel.Common.DataSet.ThumbnailDataSet dataSet = (Lantedor.Sentinel.Common.DataSet.ThumbnailDataSet)arg.Result;
                                            dataTable.Merge(dataSet.Thumbnails);
                                        }
                                    }

                                    if (dataTable.Rows.Count > 0)
                                    {
                                        // Walks actions rather than the copy, so keys already
                                        // answered from the cache are not looked up again.
                                        foreach (RetrieveThumbnailAction action in actions)
                                        {
                                            ThumbnailKey key = action.Key;
                                            bool found = false;
                                            var row = SelectRow(dataTable, key);
                                            if ((row != null) && !row.IsThumbnailNull())
                                            {
                                                // CreateImage builds the image on the dispatcher
                                                // thread and returns null if building it fails.
                                                BitmapImage image = Service.CreateImage(row.Thumbnail);

                                                string filePath = null;

                                                // With UseLocalCache on, the image is written as a
                                                // JPEG and its path is kept on the item. That file
                                                // is what later lets Data, the folder scan and
                                                // UseLatest lookups find the thumbnail.
                                                if (Service.UseLocalCache)
                                                    filePath = Service.SaveImage(key, image);

                                                var item = new ThumbnailItem(key.Source, key.Timestamp, filePath, image);
                                                // UseLatest results are not stored in memory. Later
                                                // UseLatest lookups read their per-source file
                                                // instead.
                                                if (!key.UseLatest)
                                                {
                                                    Service.Add(key.Source, key.Timestamp, item);
                                                }

                                                ProcessResult(action, image);
                                                found = true;
                                            }
                                            else if (key.UseLatest)
                                            {
                                                ImageSource img = null;
                                                ThumbnailItem cachedItem = Service.RetrieveFromCache(key);
                                                if (cachedItem != null)
                                                {
                                                    img = cachedItem.Image;
                                                }

                                                if (img != null)
                                                {
                                                    ProcessResult(action, img);
                                                    found = true;
                                                }
                                            }

                                            if (!found)
                                            {
                                                // At this point there are no thumbnail
                                                Service.LogWarning(string.Format("Row not found for source {0} ({1})", key.Source, key.Timestamp));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Service.LogWarning("No rows in the results");
                                    }
                                }
                                else
                                {
                                    Service.LogWarning("No results for the query");
                                }
                            }
                        }
                        else
                        {
                            Service.LogWarning(string.Format("Thumbnail query timed out (Timeout = {0})", Service.Timeout));
                        }
                    }
                    else
                    {
                        Service.LogWarning("Unable to perform the thumbnail query");
                    }
                }

                // Requests still pending at this point are completed with a null image.
                foreach (RetrieveThumbnailAction pending in actions)
                {
                    // The IsCompleted check keeps an action that was already answered above from
                    // being completed a second time.
                    if (!pending.AsyncResult.IsCompleted)
                    {
                        ProcessResult(pending, null);
                    }
                }

                // Completes this action's own result with a null image, unless it is already
                // completed, on every path, including logged off, timeout and an empty reply. For
                // a batched action this is what releases its waiter and invokes its callback.
                if (!AsyncResult.IsCompleted)
                {
                    ProcessResult(this, null);
                }
            }

            private static void ProcessResult(RetrieveThumbnailActionBase action, ImageSource image)
            {
                action.AsyncResult.Complete(image, action.Callback);
            }

            /// <summary>
            /// Rows identify the camera by its video encoder device id, not by the camera id, so
            /// the key's source is first resolved to a camera entity. An unknown source matches
            /// nothing. The first row with the same encoder and context and a non-null thumbnail is
            /// returned, and the row's timestamp is not compared.
            /// </summary>
            private Lantedor.Sentinel.Common.DataSet.ThumbnailDataSet.ThumbnailsRow SelectRow(
                Lantedor.Sentinel.Common.DataSet.ThumbnailDataSet.ThumbnailsDataTable dt, ThumbnailKey key)
            {
                IBOCamera camera = Service.Proxy.EntityManager.GetEntity<IBOCamera>(key.Source);
                if (camera != null)
                {
                    Guid videoEncoder = camera.VideoEncoderDevice;
                    
                    foreach (Lantedor.Sentinel.Common.DataSet.ThumbnailDataSet.ThumbnailsRow row in dt.Rows)
                    {
                        if ((row.Camera == videoEncoder) && (row.Context == key.Context) && !row.IsThumbnailNull())
                        {
                            return row;
                        }
                    }
                }

                return null;
            }
        }

        #endregion

        #region RetrieveThumbnailAction class

        /// <summary>
        /// Request for one key. When it runs on its own, as it does with DisableOptimization, it
        /// executes as a batch of one.
        /// </summary>
        private sealed class RetrieveThumbnailAction : RetrieveThumbnailActionBase
        {
            #region Properties

            internal ThumbnailKey Key { get; private set; }

            #endregion

            #region Constructor

            public RetrieveThumbnailAction(ThumbnailService service)
                : base(service)
            {
            }

            #endregion

            /// <summary>
            /// Key must be set before the action is queued, because the worker thread reads it.
            /// </summary>
            public IAsyncResult Initialize(ThumbnailKey key, AsyncCallback callback, object state)
            {
                Key = key;
                return Initialize(callback, state);
            }

            public override void Execute()
            {
                Execute(new List<RetrieveThumbnailAction> { this });
            }
        }

        #endregion
        
        /// <summary>
        /// Runs a batch of single-key actions as one query. Its own result completes after all of
        /// theirs.
        /// </summary>
        private sealed class RetrieveThumbnailsAction : RetrieveThumbnailActionBase
        {
            #region Fields

            private IList<RetrieveThumbnailAction> m_actions;

            #endregion

            #region Constructor

            public RetrieveThumbnailsAction(ThumbnailService service)
                : base(service)
            {
            }

            #endregion

            public IAsyncResult Initialize(IList<RetrieveThumbnailAction> actions, AsyncCallback callback, object state)
            {
                // The list is copied so that the removals Execute makes do not shrink the caller's
                // list. RetrieveBytes relies on its own list keeping every key for the lookup it
                // does afterwards.
                m_actions = new List<RetrieveThumbnailAction>(actions);
                return Initialize(callback, state);
            }

            public override void Execute()
            {
                Execute(m_actions);
            }
        }
        
        #region CleanCacheThumbnailAction class

        /// <summary>
        /// Trims the memory cache and deletes the files of the removed items. Its order depends on
        /// each item's LastAccessTime.
        /// </summary>
        private class CleanCacheThumbnailAction : ThumbnailActionBase
        {
            public CleanCacheThumbnailAction(ThumbnailService service)
                : base(service)
            {
            }

            public override void Execute()
            {
                List<ThumbnailItem> list = new List<ThumbnailItem>();
                // Flattens every source's items into one list so they can be ranked together.
                foreach (var pair in Service.m_thumbs)
                {
                    foreach (var item in pair.Value)
                    {
                        list.Add(item.Value);
                    }
                }

                Service.LogInfo(string.Format("Cleaning cache ({0} items currently in cache)", list.Count));
                // Sorted by LastAccessTime, oldest first.
                list.Sort(CompareThumbnails);

                List<ThumbnailItem> toBeRemoved = new List<ThumbnailItem>();
                DateTime now = DateTime.UtcNow;

                int size = 0;
                foreach (var item in list)
                {
                    // size counts the items visited so far. Items at positions MaxCacheSize and
                    // beyond are removed whatever their age, and earlier ones are removed only if
                    // they have gone unaccessed for more than MaxCacheAging minutes.
                    if (size >= Service.MaxCacheSize)
                    {
                        toBeRemoved.Add(item);
                    }
                    else if ((now - item.LastAccessTime).TotalMinutes > Service.MaxCacheAging)
                    {
                        toBeRemoved.Add(item);
                    }

                    size++;
                }

                foreach (var item in toBeRemoved)
                {
                    // Passing true also deletes the item's file. A failed delete is only logged.
                    Service.Remove(item.Source, item.Timestamp, true);
                }

                Service.LogInfo(string.Format("Cache cleaned ({0} items have been removed)", toBeRemoved.Count));
            }

            private static int CompareThumbnails(ThumbnailItem item1, ThumbnailItem item2)
            {
                return item1.LastAccessTime.CompareTo(item2.LastAccessTime);
            }
        }

        #endregion

        #region UpdateAllThumbnailsAction class

        /// <summary>
        /// Refreshes a slice of cameras in one batched query through the base Execute, then raises
        /// ThumbnailsUpdated. It is queued with OnUpdateAllThumbnailsCompleted as its callback,
        /// which restarts the refresh timer.
        /// </summary>
        private class UpdateAllThumbnailsAction : RetrieveThumbnailActionBase
        {
            private readonly IEnumerable<Guid> m_cameras;

            public UpdateAllThumbnailsAction(ThumbnailService service, IEnumerable<Guid> cameras)
                : base(service)
            {
                m_cameras = cameras;
            }

            public override void Execute()
            {
                List<RetrieveThumbnailAction> actions = new List<RetrieveThumbnailAction>(m_cameras.Count());
                foreach (Guid key in m_cameras)
                {
                    RetrieveThumbnailAction action = new RetrieveThumbnailAction(Service);
                    action.Initialize(new ThumbnailKey(key, true), null, null);

                    actions.Add(action);
                }

                // The base Execute completes this action's own result when it finishes, which runs
                // the callback before ThumbnailsUpdated is raised.
                Execute(actions);

                Service.RaiseThumbnailsUpdated();

                var result = AsyncResult;
                result?.Complete(null, Callback);
            }
        }

        #endregion

        #region ClearCacheThumbnailAction class
        /// <summary>
        /// Calls Clear on the worker thread so that it stays in order with pending retrieves.
        /// Logoff passes false, which clears memory only, and ForceClearCache passes true, which
        /// deletes the files too.
        /// </summary>
        private class ClearCacheThumbnailAction : ThumbnailActionBase
        {
            private readonly bool m_removeFromCache;

            public ClearCacheThumbnailAction(ThumbnailService service, bool removeFromCache)
                : base(service)
            {
                m_removeFromCache = removeFromCache;
            }

            public override void Execute()
            {
                Service.Clear(m_removeFromCache);
            }
        }

        #endregion

        #region ScanCacheFolderThumbnailAction class

        /// <summary>
        /// Loads the memory cache index from the JPEG files already in the cache folder. Only file
        /// paths are recorded, and their images load on demand.
        /// </summary>
        private class ScanCacheFolderThumbnailAction : ThumbnailActionBase
        {
            public ScanCacheFolderThumbnailAction(ThumbnailService service)
                : base(service)
            {
            }

            public override void Execute()
            {
                int startTime = Environment.TickCount;

                string[] files = null;

                string folder = Service.CacheFolder;
                Service.LogInfo(string.Format("Scanning cache folder... ({0})", folder));

                try
                {
                    // Lists only the *.jpg files at the top level of the folder. If listing fails,
                    // the error is logged and the scan does nothing.
                    files = System.IO.Directory.GetFiles(folder, string.Format("*.{0}", FileType));
                }
                catch (Exception ex)
                {
                    Service.LogError(string.Format("Unable to retrieve the file in the cache folder ({0})", folder), ex);
                }

                if (files != null)
                {
                    Service.LogInfo(string.Format("{0} files found in cache", files.Length));

                    foreach (string file in files)
                    {
                        string filename = Path.GetFileNameWithoutExtension(file);

                        // 53 characters is the shape of a timestamped name from GetFilename: 32
                        // hex digits of the source id, a dash at index 32, then 20 digits of ticks
                        // from index 33. Per-source UseLatest names are 32 characters long, so the
                        // scan skips them and never loads them into memory.
                        if (filename != null && filename.Length == 53)
                        {
                            Guid guid;
                            if (Guid.TryParseExact(filename.Substring(0, 32), "N", out guid))
                            {
                                long ticks;
                                if (long.TryParse(filename.Substring(33, 20), out ticks))
                                {
                                    // The timestamp is rebuilt from the ticks with Unspecified
                                    // kind. The list key is the same ticks value that named the
                                    // file.
                                    DateTime timestamp = new DateTime(ticks);
                                    Service.LogInfo(string.Format("Thumbnail found {0} - {1}", timestamp, guid));
                                    // Adds the item with only a path. Its bytes and image load the
                                    // first time they are accessed.
                                    Service.Add(guid, timestamp, file);
                                }
                            }
                        }
                    }
                }

                int endTime = Environment.TickCount;

                Service.LogInfo(string.Format("Scanning cache folder took {0} ms", endTime - startTime));
            }
        }

        #endregion

        #region ThumbnailCacheItem Class

        /// <summary>
        /// Cached thumbnail that loads its bytes from its file and decodes its image lazily. Every
        /// read of Image refreshes LastAccessTime, which sets both the cleaning order and the
        /// aging.
        /// </summary>
        private sealed class ThumbnailItem
        {
            #region Fields

            private ImageSource m_image;
            private byte[] m_data;
            private readonly string m_filename;

            #endregion

            #region Properties

            public byte[] Data
            {
                get
                {
                    // An item with no bytes and no file gives null here.
                    if ((m_data == null) && (m_filename != null))
                    {
                        m_data = File.ReadAllBytes(m_filename);
                    }
                    return m_data;
                }
            }

            public string Filename
            {
                get { return m_filename; }
            }

            /// <summary>
            /// True only once the bytes are in memory. Items built from a downloaded image stay
            /// unfetched until Data is read.
            /// </summary>
            public bool IsFetched
            {
                get { return m_data != null; }
            }

            public ImageSource Image
            {
                get
                {
                    if (m_image == null)
                    {
                        // Decodes the first frame of the JPEG bytes. When Data is null, the
                        // MemoryStream constructor throws ArgumentNullException.
                        JpegBitmapDecoder decoder = new JpegBitmapDecoder(new MemoryStream(Data),
                                                                          BitmapCreateOptions.None,
                                                                          BitmapCacheOption.Default);
                        m_image = decoder.Frames[0];
                        // Freezing makes the decoded frame readable from threads other than the
                        // one that decoded it.
                        m_image.Freeze();
                    }

                    Touch();
                    return m_image;
                }
            }

            public DateTime LastAccessTime { get; internal set; }

            public Guid Source { get; private set; }

            public DateTime Timestamp { get; private set; }

            #endregion

            #region Constructor

            public ThumbnailItem(Guid source, DateTime timestamp, string filename)
            {
                Source = source;
                Timestamp = timestamp;
                m_filename = filename;

                try
                {
                    // An item from disk starts with its file's last-access time, so a clean after
                    // a restart can still rank it. A null filename, or a failure to read that
                    // time, falls back to the current time.
                    LastAccessTime = m_filename != null ? File.GetLastAccessTimeUtc(m_filename) : DateTime.UtcNow;
                }
                catch
                {
                    LastAccessTime = DateTime.UtcNow;
                }
            }

            public ThumbnailItem(Guid source, DateTime timestamp, string filename, ImageSource image)
                : this(source, timestamp, filename)
            {
                // The ready image is kept so that Image does not decode anything. m_data stays
                // null.
                m_image = image;
            }

            #endregion

            #region Methods

            public override string ToString()
            {
                Type type = GetType();
                return string.Format("{0} : LastAccess={1}   IsFetched={2}", type, LastAccessTime, IsFetched);
            }

            private void Touch()
            {
                LastAccessTime = DateTime.UtcNow;
            }

            #endregion
        }

        #endregion

        #region Private methods

        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOn += OnProxyLogOn;
                Proxy.LoggedOff += OnProxyLogOff;
            }
        }

        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOn -= OnProxyLogOn;
                Proxy.LoggedOff -= OnProxyLogOff;
            }
        }

        #region Service settings

        /// <summary>
        /// Change the thumbnail service settings.
        /// </summary>
        /// <param name="cacheFolder">Parameter corresponding to the <see cref="Lantedor.Synergis.Common.Configuration.UiVideoSettings.CacheFolder"/> setting.</param>
        /// <param name="cleanInterval">Parameter corresponding to the <see cref="Lantedor.Synergis.Common.Configuration.UiVideoSettings.CleanInterval"/> setting.</param>
        /// <param name="clearCache">Parameter corresponding to the <see cref="Lantedor.Synergis.Common.Configuration.UiVideoSettings.ClearCache"/> setting.</param>
        /// <param name="disableOptimization">Parameter corresponding to the <see cref="Lantedor.Synergis.Common.Configuration.UiVideoSettings.DisableOptimization"/> setting.</param>
        /// <param name="maxCacheAging">Parameter corresponding to the <see cref="Lantedor.Synergis.Common.Configuration.UiVideoSettings.MaxCacheAging"/> setting.</param>
        /// <param name="maxCacheSize">Parameter corresponding to the <see cref="Lantedor.Synergis.Common.Configuration.UiVideoSettings.MaxCacheSize"/> setting.</param>
        /// <param name="thumbnailWidth">Parameter corresponding to the <see cref="Lantedor.Synergis.Common.Configuration.UiVideoSettings.ThumbnailWidth"/> setting.</param>
        /// <param name="timeout">Parameter corresponding to the <see cref="Lantedor.Synergis.Common.Configuration.UiVideoSettings.Timeout"/> setting.</param>
        /// <param name="useLocalCache">Parameter corresponding to the <see cref="Lantedor.Synergis.Common.Configuration.UiVideoSettings.UseLocalCache"/> setting.</param>
        [DebugMethod]
        [UserCommand("Thumbnail Service")]
        private void ChangeSettings(string cacheFolder,
                                    int cleanInterval,
                                    bool clearCache,
                                    bool disableOptimization,
                                    int maxCacheAging,
                                    int maxCacheSize,
                                    int thumbnailWidth,
                                    int timeout,
                                    bool useLocalCache)
        {
            // Only the values change. The cleanup timer already running, the folder on disk and
            // the items already cached are left as they are, so a new CleanInterval or CacheFolder
            // takes no effect on them.
            CacheFolder = cacheFolder;
            CleanInterval = cleanInterval;
            ClearCache = clearCache;
            DisableOptimization = disableOptimization;
            MaxCacheAging = maxCacheAging;
            MaxCacheSize = maxCacheSize;
            ThumbnailWidth = thumbnailWidth;
            Timeout = timeout;
            UseLocalCache = useLocalCache;
        }
        #endregion

        #region Debug methods

        /// <summary>
        /// Clean the thumbnail service cache. This will remove all the older items conforming to the settings of the service.
        /// </summary>
        [DebugMethod]
        [UserCommand("Thumbnail Service")]
        private string CleanCache()
        {
            // Queued rather than run here, so the clean runs on the worker after any earlier
            // messages.
            CleanCacheThumbnailAction action = new CleanCacheThumbnailAction(this);
            m_queueMsgThread.QueueMessage(action);
            return string.Empty;
        }

        /// <summary>
        /// Forcibly erase the thumbnail cache (both in memory and on disk). 
        /// </summary>
        [DebugMethod]
        [UserCommand("Thumbnail Service")]
        private string ForceClearCache()
        {
            ClearCacheThumbnailAction action = new ClearCacheThumbnailAction(this, true);
            m_queueMsgThread.QueueMessage(action);
            return string.Empty;
        }

        /// <summary>
        /// This will display the content of the thumbnail service's cache and the service settings.
        /// </summary>
        /// <returns>A string display the content of the cache and the current settings.</returns>
        [DebugMethod]
        [UserCommand("Thumbnail Service")]
        private string DisplayCache()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(string.Format("Use local cache: {0}", UseLocalCache));
            builder.AppendLine(string.Format("Cache folder: {0}", CacheFolder));
            builder.AppendLine(string.Format("Clean interval: {0} minutes", CleanInterval));
            builder.AppendLine(string.Format("Clear cache: {0}", ClearCache));
            builder.AppendLine(string.Format("Disable optimization: {0}", DisableOptimization));
            builder.AppendLine(string.Format("Maximum cache aging: {0} minutes", MaxCacheAging));
            builder.AppendLine(string.Format("Maximum cache size: {0} items", MaxCacheSize));
            builder.AppendLine(string.Format("Thumbnail width: {0} pixels", ThumbnailWidth));
            builder.AppendLine(string.Format("Query timeout: {0} ms", Timeout));
            builder.AppendLine(string.Format("Number of queries launched: {0}", QueriesCount));
            // Counts sources. Remove drops a source once its last item is gone, so empty sources
            // are not counted.
            builder.AppendLine(string.Format("Number of entities in cache: {0}", m_thumbs.Count));

            int count = m_thumbs.Values.Sum(lst => lst.Count);
            builder.AppendLine(string.Format("Total number of thumbnails in cache: {0}", count));
            builder.AppendLine("-----------------------------------------------------------");

            foreach (KeyValuePair<Guid, SortedList<long, ThumbnailItem>> pair in m_thumbs)
            {
                // Sources the entity manager no longer knows are left out of the listing, though
                // they are still counted in the totals above.
                IBOEntity sourceProxy = Proxy.EntityManager.GetEntity<IBOEntity>(pair.Key);

                if (sourceProxy != null)
                {
                    builder.AppendLine(string.Format("{0} : {1} thumbnails ({2})", sourceProxy.Name, pair.Value.Count, pair.Key));

                    foreach (KeyValuePair<long, ThumbnailItem> pair2 in pair.Value)
                    {
                        DateTime timestamp = new DateTime(pair2.Key);
                        ThumbnailItem item = pair2.Value;

                        long length = 0;
                        // Length shows 0 for items whose bytes are not loaded, so building the
                        // listing triggers no file reads.
                        if (item.IsFetched)
                        {
                            length = item.Data.Length;
                        }

                        builder.AppendLine(string.Format("     {0} (LastAccessTime={1}) (Length={2}) (File={3})", timestamp, item.LastAccessTime, length, item.Filename));
                    }
                }
            }

            return builder.ToString();
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Timers are stopped only on an explicit Dispose. Both paths unsubscribe from the proxy,
        /// shut down the queue thread, dispose the logger and empty the memory cache, leaving the
        /// files on disk.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (m_timerCleanup != null)
                {
                    m_timerCleanup.Stop();
                    m_timerCleanup = null;
                }

                if (m_timerUpdateThumbnails != null)
                {
                    m_timerUpdateThumbnails.Stop();
                    m_timerUpdateThumbnails = null;
                }
            }

            UnsubscribeProxy();

            if (m_queueMsgThread != null)
            {
                m_queueMsgThread.Dispose(180000);
                m_queueMsgThread = null;
            }

            if (m_logger != null)
            {
                ((IDisposable)m_logger).Dispose(); 
                m_logger = null;
            }

            // The logger is already null here, so Clear's log call is skipped by the null check in
            // LogInfo.
            Clear(false);
        }

        /// <summary>
        /// Releases all resources used by this service.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the service. The garbage collector will call this method at garbage collection time.
        /// </summary>
        ~ThumbnailService()
        {
            Dispose(false);
        }

        #endregion

        #region Logging
        /// <summary>
        /// Each logging helper checks m_logger for null because Dispose clears it and then still
        /// calls Clear, which logs.
        /// </summary>
        private void LogError(string message, Exception ex)
        {
            if ((m_logger != null) && m_logger.IsErrorEnabled)
            {
                m_logger.TraceError(ex, message);
            }
        }

        private void LogInfo(string message)
        {
            if ((m_logger != null) && m_logger.IsInformationEnabled)
            {
                m_logger.TraceInformation(message);
            }
        }

        private void LogWarning(string message)
        {
            if ((m_logger != null) && m_logger.IsWarningEnabled)
            {
                m_logger.TraceWarning(message);
            }
        }
        #endregion
        #endregion

        #region Cache methods (protected by lock)

        /// <summary>
        /// Wraps a file found by the folder scan in an item that has no image yet.
        /// </summary>
        private void Add(Guid source, DateTime timestamp, string filename)
        {
            ThumbnailItem item = new ThumbnailItem(source, timestamp, filename);
            Add(source, timestamp, item);
        }

        /// <summary>
        /// Creates the source's list on first use. An existing entry with the same ticks is
        /// replaced, so the last item added for a timestamp is the one kept.
        /// </summary>
        private void Add(Guid source, DateTime timestamp, ThumbnailItem item)
        {
            lock (m_thumbs)
            {
                SortedList<long, ThumbnailItem> list;
                if (!m_thumbs.TryGetValue(source, out list))
                {
                    list = new SortedList<long, ThumbnailItem>();
                    m_thumbs.Add(source, list);
                }

                long ticks = timestamp.Ticks;
                if (!list.ContainsKey(ticks))
                {
                    list.Add(ticks, item);
                }
                else
                {
                    list[ticks] = item;
                }
            }
        }

        /// <summary>
        /// Removes one item and, when removeFromCache is set, deletes its file. Once the source's
        /// list is empty, the source entry is dropped.
        /// </summary>
        private void Remove(Guid source, DateTime timestamp, bool removeFromCache)
        {
            lock (m_thumbs)
            {
                SortedList<long, ThumbnailItem> list;
                if (m_thumbs.TryGetValue(source, out list))
                {
                    long ticks = timestamp.Ticks;
                    ThumbnailItem item;
                    if (list.TryGetValue(ticks, out item))
                    {
                        list.Remove(ticks);

                        if (removeFromCache)
                        {
                            try
                            {
                                File.Delete(item.Filename);
                            }
                            catch (Exception ex)
                            {
                                LogError(string.Format("Unable to delete thumbnail from cache ({0})", item.Filename), ex);
                            }
                        }

                        if (list.Count == 0)
                        {
                            m_thumbs.Remove(source);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holds the lock on m_thumbs for the whole pass. With removeFromCache false the files stay
        /// on disk, and the next logon scan loads them again.
        /// </summary>
        private void Clear(bool removeFromCache)
        {
            LogInfo(string.Format("Clearing cache (on disk: {0})", removeFromCache));
            lock (m_thumbs)
            {
                if (removeFromCache)
                {
                    foreach (var kvp in m_thumbs)
                    {
                        foreach (var kvp2 in kvp.Value)
                        {
                            try
                            {
                                File.Delete(kvp2.Value.Filename);
                            }
                            catch (Exception ex)
                            {
                                LogError(string.Format("Unable to delete thumbnail from cache ({0})", kvp2.Value.Filename), ex);
                            }
                        }
                    }
                }

                m_thumbs.Clear();
            }
        }
        #endregion

        #region Service events

        internal void RaiseThumbnailsUpdated()
        {
            // Called on the worker thread by UpdateAllThumbnailsAction. A null field means no
            // handlers are registered.
            m_wkeThumbnailsUpdated?.InvokeSafe(this, EventArgs.Empty);
        }
        #endregion

        #region Misc. private methods

        /// <summary>
        /// Returns null when the file is missing or cannot be read or decoded. Each failure is
        /// logged.
        /// </summary>
        private BitmapImage CreateImage(string filePath)
        {
            BitmapImage image = null;
            try
            {
                // A bare file name is resolved inside CacheFolder, so "abc.jpg" becomes
                // CacheFolder\abc.jpg, while a full path is used as given.
                if (String.IsNullOrEmpty(Path.GetDirectoryName(filePath)))
                {
                    filePath = Path.Combine(CacheFolder, filePath);
                }

                if (File.Exists(filePath))
                {
                    byte[] data = File.ReadAllBytes(filePath);
                    image = CreateImage(data);
                }
            }
            catch (Exception ex)
            {
                LogError("Unable to build a BitmapImage from the specified file path", ex);
            }

            return image;
        }

        /// <summary>
        /// Empty or null data gives null without touching the dispatcher.
        /// </summary>
        private BitmapImage CreateImage(byte[] data)
        {
            BitmapImage image = null;

            if (data != null && data.Length > 0)
            {
                // The lambda captures the stream, which becomes the image's StreamSource.
                MemoryStream stream = new MemoryStream(data);

                // Switch to the UI thread because BitmapImage must me created from the UI thread.
                Action action = () =>
                {
                    try
                    {
                        image = new BitmapImage();
                        image.BeginInit();
                        image.StreamSource = stream;
                        image.EndInit();
                        image.Freeze();
                    }
                    catch (Exception ex)
                    {
                        LogError("Unable to build a BitmapImage from the received data", ex);
                    }
                };
                // BeginInvoke queues the lambda on this service's Dispatcher, and Wait blocks the
                // calling thread until it has run. By the time the method returns, image is set,
                // or still null after a logged failure.
                Dispatcher.BeginInvoke(action).Wait();
            }

            return image;
        }

        /// <summary>
        /// Names a UseLatest key by its source alone, so there is one file per camera. A
        /// timestamped key also gets its ticks in the name.
        /// </summary>
        private static string GetFilename(ThumbnailKey key)
        {
            string filename;
            if (key.UseLatest)
            {
                filename = string.Format("{0}.{1}", key.Source.ToString("N"), FileType);
            }
            else
            {
                // Ticks are zero-padded to 20 digits, giving every timestamped name the fixed
                // 53-character shape that the folder scan parses. For example, ticks
                // 638000000000000000 become 00638000000000000000.
                filename = string.Format("{0}-{1:00000000000000000000}.{2}", key.Source.ToString("N"), key.Timestamp.Ticks, FileType);
            }
            return filename;
        }

        /// <summary>
        /// Starts from built-in defaults and replaces them with the current UI configuration when
        /// one is present. The cache folder is replaced only when the configured value is
        /// non-empty.
        /// </summary>
        private void LoadSettings()
        {
            string cacheFolder = DefaultCacheFolder;
            int cleanInterval = 30;
            bool clearCache = true;
            bool disableOptimization = false;
            int maxCacheAging = 7 * 24 * 60;    // One week
            int maxCacheSize = 1000;
            int timeout = 15000;
            bool useLocalCache = true;
            int thumbnailWidth = 320;
            int updateAllInterval = 0;

            var configuration = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (configuration != null)
            {
                if (!string.IsNullOrEmpty(configuration.Thumbnails.CacheFolder))
                {
                    cacheFolder = configuration.Thumbnails.CacheFolder;
                }
                cleanInterval = configuration.Thumbnails.CleanInterval;
                clearCache = configuration.Thumbnails.ClearCache;
                disableOptimization = configuration.Thumbnails.DisableOptimization;
                maxCacheAging = configuration.Thumbnails.MaxCacheAging;
                maxCacheSize = configuration.Thumbnails.MaxCacheSize;
                thumbnailWidth = configuration.Thumbnails.Width;
                timeout = configuration.Thumbnails.Timeout;
                updateAllInterval = configuration.Thumbnails.UpdateAllInterval;
                useLocalCache = configuration.Thumbnails.UseLocalCache;
            }

            CacheFolder = cacheFolder;
            CleanInterval = cleanInterval;
            ClearCache = clearCache;
            DisableOptimization = disableOptimization;
            MaxCacheAging = maxCacheAging;
            MaxCacheSize = maxCacheSize;
            ThumbnailWidth = thumbnailWidth;
            Timeout = timeout;
            UpdateThumbnailsInterval = updateAllInterval;
            // Compact installs always use the local cache, whatever the configuration says.
            UseLocalCache = useLocalCache || FeatureAvailabilityManager.IsSecurityCenterCompact;
        }

        /// <summary>
        /// Looks up one key under the lock. A timestamped key needs an exact ticks match, and a
        /// UseLatest key takes the newest entry for its source.
        /// </summary>
        private ThumbnailItem RetrieveFromCache(ThumbnailKey key)
        {
            ThumbnailItem item = null;
            Guid guid = key.Source;
            DateTime timestamp = key.Timestamp;

            SortedList<long, ThumbnailItem> list;
            bool hasList;
            lock (m_thumbs)
            {
                hasList = m_thumbs.TryGetValue(guid, out list);
                if (hasList)
                {
                    if (key.UseLatest)
                    {
                        if (list.Count > 0)
                        {
                            // Takes the highest ticks, which is the newest timestamp held for the
                            // source.
                            item = list.OrderByDescending(x => x.Key).FirstOrDefault().Value;
                        }
                    }
                    else
                    {
                        long key2 = timestamp.Ticks;
                        list.TryGetValue(key2, out item);
                    }
                }
            }

            // The disk fallback applies only when the source has no list at all. It reads the
            // per-source file that UseLatest downloads write, and it runs after the lock is
            // released because CreateImage waits on the dispatcher. The item it builds is not
            // added to the cache.
            if (!hasList && key.UseLatest)
            {
                string filePath = Path.Combine(CacheFolder, GetFilename(key));
                BitmapImage image = CreateImage(filePath);
                if (image != null)
                {
                    item = new ThumbnailItem(key.Source, key.Timestamp, filePath, image);
                }
            }

            return item;
        }

        /// <summary>
        /// Writes the image as a JPEG, replacing any file with the same name, so every newer
        /// UseLatest download overwrites its camera's single file. Encoding and file errors
        /// propagate out of Execute to OnProcessMessage, which logs them.
        /// </summary>
        private string SaveImage(ThumbnailKey key, BitmapSource image)
        {
            string filename = GetFilename(key);
            string filepath = Path.Combine(CacheFolder, filename);

            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            BitmapFrame frame = BitmapFrame.Create(image);
            encoder.Frames.Add(frame);
            using (FileStream file = File.Create(filepath))
            {
                encoder.Save(file);
            }
            return filepath;
        }

        /// <summary>
        /// Handles one drained set of messages. With optimization on, every single retrieve is
        /// pulled out and merged into one RetrieveThumbnailsAction that runs after all the other
        /// actions. For example, [retrieve A, clean, retrieve B] runs the clean first, then one
        /// query for A and B. With DisableOptimization, each retrieve keeps its place and runs
        /// alone.
        /// </summary>
        private void OnProcessMessage(Queue workItems, object state)
        {
            List<ThumbnailActionBase> actions = new List<ThumbnailActionBase>();

            List<RetrieveThumbnailAction> processableItems = new List<RetrieveThumbnailAction>();

            foreach (object message in workItems)
            {
                ThumbnailActionBase item = message as ThumbnailActionBase;

                if (item != null)
                {
                    if (!DisableOptimization && item is RetrieveThumbnailAction)
                    {
                        processableItems.Add((RetrieveThumbnailAction)item);
                    }
                    else
                    {
                        actions.Add(item);
                    }
                }
            }

            if (processableItems.Count > 0)
            {
                RetrieveThumbnailsAction action = new RetrieveThumbnailsAction(this);
                action.Initialize(processableItems, null, null);
                actions.Add(action);
            }

            // An exception from one action is logged and the next action still runs. A thread
            // abort is reset and drops the rest of this set.
            foreach (ThumbnailActionBase action in actions)
            {
                try
                {
                    action.Execute();
                }
                catch (ThreadAbortException)
                {
                    Thread.ResetAbort();
                    return;
                }
                catch (Exception ex)
                {
                    LogError("Unexpected error in the service's message pump", ex);
                }
            }
        }
        #endregion

        #region Event handlers

        private void OnProxyLogOn(object sender, LoggedOnEventArgs e)
        {
            QueriesCount = 0;

            // The scan is queued before the clean, so the clean sees the files the scan has just
            // loaded.
            ScanCacheFolderThumbnailAction scanAction = new ScanCacheFolderThumbnailAction(this);
            m_queueMsgThread.QueueMessage(scanAction);

            CleanCacheThumbnailAction cleanAction = new CleanCacheThumbnailAction(this);
            m_queueMsgThread.QueueMessage(cleanAction);
        }

        private void OnProxyLogOff(object sender, LoggedOffEventArgs e)
        {
            // Logoff drops the memory items only. The files remain for the next logon scan.
            ClearCacheThumbnailAction action = new ClearCacheThumbnailAction(this, false);
            m_queueMsgThread.QueueMessage(action);
        }

        private void OnTimerCleanTick(object sender, EventArgs e)
        {
            CleanCacheThumbnailAction action = new CleanCacheThumbnailAction(this);
            m_queueMsgThread.QueueMessage(action);
        }

        /// <summary>
        /// Refreshes cameras in round-robin slices of at most five per tick.
        /// </summary>
        private void OnTimerUpdateThumbnailsTick(object sender, EventArgs e)
        {
            const int MaxCount = 5;
            List<Guid> cameras = new List<Guid>(MaxCount);

            lock (m_updateAllQueue)
            {
                if (m_updateAllQueue.Count == 0)
                {
                    // An empty queue is refilled with every camera, so cameras are refreshed in
                    // rounds. With 12 cameras, successive ticks take 5, 5 and 2, and then the
                    // queue refills.
                    List<Guid> all = Proxy.EntityManager.GetEntityList(EntityType.Camera);
                    if (all != null)
                    {
                        foreach (Guid g in all)
                        {
                            m_updateAllQueue.Enqueue(g);
                        }
                    }
                }

                int count = Math.Min(m_updateAllQueue.Count, MaxCount);
                for (int i = 0; i < count; i++)
                {
                    Guid next = m_updateAllQueue.Dequeue();
                    cameras.Add(next);
                }
            }

            if (cameras.Count > 0)
            {
                // The timer stays stopped while the slice is processed.
                // OnUpdateAllThumbnailsCompleted restarts it once the action completes its result,
                // so no new slice is queued in the meantime.
                m_timerUpdateThumbnails.Stop();

                UpdateAllThumbnailsAction action = new UpdateAllThumbnailsAction(this, cameras);
                action.Initialize(OnUpdateAllThumbnailsCompleted, null);
                m_queueMsgThread.QueueMessage(action);
            }
        }

        private void OnUpdateAllThumbnailsCompleted(IAsyncResult ar)
        {
            m_timerUpdateThumbnails.Start();
        }
        #endregion

        #region constants

        /// <summary>
        /// Used both in the scan's search pattern and as the extension GetFilename writes, so the
        /// two always match.
        /// </summary>
        private const string FileType = "jpg";

        #endregion

        #region fields

        private TQueueMsgThread m_queueMsgThread;
        private ILogger m_logger;
        private DispatcherTimer m_timerCleanup;
        private DispatcherTimer m_timerUpdateThumbnails;
        /// <summary>
        /// Cache keyed by source id and then by timestamp ticks. Add, Remove, Clear and
        /// RetrieveFromCache lock on this dictionary.
        /// </summary>
        private readonly Dictionary<Guid, SortedList<long, ThumbnailItem>> m_thumbs = new Dictionary<Guid, SortedList<long, ThumbnailItem>>();
        /// <summary>
        /// Cameras still waiting to be refreshed in the current round. The timer tick locks on this
        /// queue.
        /// </summary>
        private Queue<Guid> m_updateAllQueue = new Queue<Guid>();
        private WeakMulticastDelegate m_wkeThumbnailsUpdated;
        #endregion
        #region properties

        private static string DefaultCacheFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Thumbnails");
            }
        }

        private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; set; }

        private IDatastoreProxy Proxy { get; set; }

        public bool UseLocalCache { get; private set; }

        public int Timeout { get; private set; }

        public bool Synchronize => false;

        /// <summary>
        /// Width in pixels requested for every thumbnail. LoadSettings defaults it to 320.
        /// </summary>
        public int ThumbnailWidth { get; private set; }
        #endregion
    }
}
