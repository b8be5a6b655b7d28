/*
 * Keeps the role's local database in step with configuration entities pushed by three provider
 * objects (servers, subnets, network routes, stream locators, stream owners and stream sources),
 * and hands out multicast addresses for stream sources. Provider events can arrive on any thread;
 * nearly every handler checks whether it is already on the single worker thread and otherwise
 * queues itself there, so database writes run one at a time. Some public calls block until their
 * work item finishes, while removals return as soon as they are queued. A write that changes
 * stored data raises StaticConfigurationUpdated, and server changes also raise
 * AgentConfigurationUpdated. At construction the class subscribes to the providers, resets
 * LastRegistered on all stored sources, optionally deletes all owners, and starts an hourly timer
 * that deletes sources whose LastRegistered is older than the configured timeout.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.Configuration;
using Lantedor.StreamManagement.EventArgs;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.MulticastManagement;
using Lantedor.StreamManagement.Role;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.DataLayer.Helpers;
using Lantedor.StreamManagement.Role.EntityManagement;
using Lantedor.StreamManagement.Role.EventArgs;
using Lantedor.StreamManagement.Role.Extensions;
using Lantedor.StreamManagement.Role.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Threading;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using EventArgsEx = System.EventArgs;

namespace Lantedor.StreamManagement.Role.Configuration
{
    /// <summary>
    /// Handle configuration for the Role
    /// </summary>
    internal class ConfigurationManager : IDisposable, IConfigurationManager
    {
        /// <summary>
        /// Repositories for each stored entity kind, used for every read and write here; set once
        /// in the constructor before any startup database work.
        /// </summary>
        private IDataAccess DataAccess { get; set; }
        private ILogger Logger { get; set; }
        /// <summary>
        /// Raised only from UpdateLantedorServers after servers are added or updated, and always
        /// just before StaticConfigurationUpdated.
        /// </summary>
        public event EventHandler AgentConfigurationUpdated;
        /// <summary>
        /// Raised only from methods running on the worker thread, so a slow subscriber holds up
        /// every configuration item queued behind it.
        /// </summary>
        public event EventHandler StaticConfigurationUpdated;
        /// <summary>
        /// Raised only by OnConfigurationReceived, which passes an empty list, so subscribers learn
        /// that stream configuration arrived but get no sources with it.
        /// </summary>
        public event EventHandler<Lantedor.StreamManagement.EventArgs.EntityUpdatedEventArgs<StreamSource>> StreamConfigurationUpdated;

        /// <summary>
        /// IPEndPoint comparer
        /// </summary>
        public class IPEndPointComparer : IComparer<IPEndPoint>
        {
            /// <summary>
            /// Compares two IPEndPoint objects by their Port number then IPAddress.
            /// </summary>
            /// <param name="x">The first IPEndPoint</param>
            /// <param name="y">The second IPEndPoint</param>
            public int Compare(IPEndPoint x, IPEndPoint y)
            {
                // Port decides first, so endpoints sort by port and the address only breaks ties;
                // for example, port 5000 on any address sorts before port 6000 on any address.
                if (x.Port != y.Port)
                    return x.Port.CompareTo(y.Port);
                return x.Address.CompareTo(y.Address);
            }
        }

        /// <summary>
        /// Used by InternalUpdateStreamOwner to fetch a server from the entity manager when an
        /// owner names a server that is not yet stored locally.
        /// </summary>
        private readonly IDatastoreProxy m_datastoreProxy;
        /// <summary>
        /// EntityConverter instance
        /// </summary>
        private readonly EntityConverter m_entityConverter;
        /// <summary>
        /// Runs all configuration work one item at a time. Handlers test IsSameThread so that code
        /// already on this thread runs inline; queuing and then waiting from the worker thread
        /// itself would wait on an item that can never start.
        /// </summary>
        private readonly WorkerThread m_workerThread;
        /// <summary>
        /// First fires one hour after construction and then every hour; the callback arrives on a
        /// thread-pool thread and moves itself onto the worker thread.
        /// </summary>
        private readonly Timer m_deleteUnusedSourceTimer;

        /// <summary>
        /// Local cache of <see cref="IAgentConfigurationProvider"/> instance.
        /// </summary>
        private IAgentConfigurationProvider m_agentConfigurationProvider;

        /// <summary>
        /// Makes a second Dispose call a no-op.
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// Local cache of <see cref="IStaticConfigurationProvider"/> instance.
        /// </summary>
        private IStaticConfigurationProvider m_staticConfigurationProvider;

        /// <summary>
        /// Local cache of <see cref="IStreamConfigurationProvider"/> instance.
        /// </summary>
        private IStreamConfigurationProvider m_streamConfigurationProvider;

        /// <summary>
        /// Local cache of <see cref="IMulticastAddressManager"/> instance.
        /// </summary>
        private readonly IMulticastAddressManager m_multicastAddressManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationManager"/> class.
        /// </summary>
        /// <param name="agentConfigurationProvider">The <see cref="IAgentConfigurationProvider"/> instance.</param>
        /// <param name="staticConfigurationProvider">The <see cref="IStaticConfigurationProvider"/> instance.</param>
        /// <param name="streamConfigurationProvider">The <see cref="IStreamConfigurationProvider"/> instance.</param>
        public ConfigurationManager(IDataAccess dataAccess,
            IAgentConfigurationProvider agentConfigurationProvider,
            IStaticConfigurationProvider staticConfigurationProvider,
            IStreamConfigurationProvider streamConfigurationProvider,
            IDatastoreProxy proxy,
            IMulticastAddressManager multicastAddressManager)
        {
            // Created first because HandleOldSourcesAndOwners, further down in this constructor,
            // logs through it.
            Logger = GlobalLogManager.CreateInstanceLogger(this);
            m_entityConverter = new EntityConverter(proxy);
            m_datastoreProxy = proxy;

            m_workerThread = new WorkerThread("ConfigurationManager - Thread");
            // Exceptions escaping queued items are only logged by OnUnhandledException; the
            // handler is attached before any provider can queue work.
            m_workerThread.UnhandledException += OnUnhandledException;

            // Must be set before HandleOldSourcesAndOwners, which writes through it.
            this.DataAccess = dataAccess;
            // Overloads are picked by the argument's static type; each stores its provider, even
            // when it is null, and subscribes to its events only when it is not null.
            this.RegisterConfigurationProvider(agentConfigurationProvider);
            this.RegisterConfigurationProvider(staticConfigurationProvider);
            this.RegisterConfigurationProvider(streamConfigurationProvider);

            m_multicastAddressManager = multicastAddressManager;

            // Handle obsolete information in the database.
            this.HandleOldSourcesAndOwners();

            // Started last, after startup has stamped every source's LastRegistered with now, so
            // sources that already exist survive at least one full DeleteUnusedSourceTimeout
            // before cleanup can delete them.
            m_deleteUnusedSourceTimer = new Timer(OnDeleteUnusedSourceTimer, null, TimeSpan.FromHours(1), TimeSpan.FromHours(1));
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Tells the runtime not to run a finalizer for this instance, since managed cleanup
            // has already happened.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed cleanup runs only when disposing is true, but the instance is marked disposed on
        /// either path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_agentConfigurationProvider != null)
                    {
                        // Detaches the exact handlers attached in the matching
                        // RegisterConfigurationProvider overload, so the providers stop calling
                        // into this instance.
                        m_agentConfigurationProvider.LantedorServerUpdated -= this.OnServerUpdated;
                    }

                    if (m_staticConfigurationProvider != null)
                    {
                        m_staticConfigurationProvider.LantedorServerUpdated -= this.OnServerUpdated;
                        m_staticConfigurationProvider.NetworkRouteUpdated -= this.OnRouteUpdated;
                        m_staticConfigurationProvider.SubnetUpdated -= this.OnNetworkUpdated;
                        m_staticConfigurationProvider.NetworkRouteRemoved -= this.OnRouteRemoved;
                        m_staticConfigurationProvider.SubnetRemoved -= this.OnNetworkRemoved;
                        m_staticConfigurationProvider.LantedorServerRemoved -= this.OnServerRemoved;
                        m_staticConfigurationProvider.StreamSourceRemoved -= this.OnStreamSourceRemoved;
                        m_staticConfigurationProvider.StreamOwnerRemoved -= this.OnStreamOwnerRemoved;

                        // Clearing the field makes a later disposal skip this block.
                        m_staticConfigurationProvider = null;
                    }
                    if (m_streamConfigurationProvider != null)
                    {
                        // After this a ConfigurationReceived or owner-invalidation event from the
                        // stream provider no longer reaches this instance.
                        m_streamConfigurationProvider.ConfigurationReceived -= this.OnConfigurationReceived;
                        m_streamConfigurationProvider.StreamOwnerSourcesInvalidated -= this.OnStreamOwnerSourcesInvalidated;
                        m_streamConfigurationProvider = null;
                    }

                    m_workerThread.UnhandledException -= OnUnhandledException;
                    Logger.Dispose();

                    // Stops further hourly cleanup callbacks.
                    m_deleteUnusedSourceTimer.Dispose();
                }
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Runs on the provider's thread and is not queued, because it touches no database state
        /// and only forwards a notification.
        /// </summary>
        private void OnConfigurationReceived(object sender, EventArgsEx eventArgs)
        {
            Logger.TraceDebug("OnConfigurationReceived");

            // With no subscribers the method returns before allocating anything.
            if (StreamConfigurationUpdated == null)
            {
                return;
            }

            var sources = new List<StreamSource>();
            StreamConfigurationUpdated(this, new EntityUpdatedEventArgs<StreamSource>(sources));
        }

        /// <summary>
        /// The first call comes from the timer on a thread-pool thread and queues the same method
        /// with the same state; that second call sees IsSameThread and does the deletion, so
        /// cleanup never overlaps another configuration write.
        /// </summary>
        private void OnDeleteUnusedSourceTimer(object state)
        {
            Logger.TraceDebug("OnDeleteUnusedSourceTimer");

            // Proceed to a sanity check for all unused stream source
            if (!m_workerThread.IsSameThread)
            {
                m_workerThread.QueueWorkItem<object>(OnDeleteUnusedSourceTimer, state);
                return;
            }

            try
            {
                // For example, with a 24-hour timeout at 12:00 UTC the limit is 12:00 UTC the day
                // before, and only sources whose LastRegistered is strictly earlier than that
                // (LessThan) are returned.
                var dateLimit = DateTime.UtcNow - ApplicationConfiguration.Instance.DeleteUnusedSourceTimeout;
                var streamSources = DataAccess.StreamSource.GetExpiredSources(dateLimit, SqlEqualityOperator.LessThan);
                // IDs are gathered so that all expired sources go in one Delete call; with none
                // expired, neither the delete nor the log happens.
                var ids = new List<long>();
                foreach (var streamSource in streamSources)
                {
                    ids.Add(streamSource.Id);
                }

                if (ids.Count > 0)
                {
                    Logger.TraceDebug("Deleting {0} obsolete StreamSources", ids.Count);
                    DataAccess.StreamSource.Delete(ids);
                }
            }
            catch (Exception handledException)
            {
                // A failure is only logged; the next attempt comes with the next hourly tick.
                Logger.TraceWarning(handledException, "Failed to delete old StreamSources");
            }
        }

        private void OnNetworkRemoved(object sender, EntityRemovedEventArgs<Guid> eventArgs)
        {
            Logger.TraceDebug("OnNetworkRemoved");

            if (!m_workerThread.IsSameThread)
            {
                // ToList gives the queued work its own list, so later changes to the event's Ids
                // collection cannot change what gets removed.
                m_workerThread.QueueWorkItem<ICollection<Guid>>(this.RemoveNetworks, eventArgs.Ids.ToList());
                return;
            }

            this.RemoveNetworks(eventArgs.Ids.ToList());
        }

        private void OnNetworkUpdated(object sender, EntityUpdatedEventArgs<Subnet> eventArgs)
        {
            Logger.TraceDebug("OnNetworkUpdated ({0} networks)", eventArgs.Configs.Count);

            if (!m_workerThread.IsSameThread)
            {
                // Configs is passed on as is, not copied, and the provider's thread returns
                // without waiting for the subnets to be written.
                m_workerThread.QueueWorkItem<ICollection<Subnet>>(this.UpdateSubnets, eventArgs.Configs);
                return;
            }

            this.UpdateSubnets(eventArgs.Configs);
        }

        private void OnRouteRemoved(object sender, EntityRemovedEventArgs<Guid> eventArgs)
        {
            Logger.TraceDebug("OnRouteRemoved");

            if (!m_workerThread.IsSameThread)
            {
                // Queued without waiting, like the other removal handlers; the route IDs are
                // copied first.
                m_workerThread.QueueWorkItem<ICollection<Guid>>(this.RemoveNetworkRoutes, eventArgs.Ids.ToList());
                return;
            }

            this.RemoveNetworkRoutes(eventArgs.Ids.ToList());
        }

        private void OnRouteUpdated(object sender, EntityUpdatedEventArgs<NetworkRoute> eventArgs)
        {
            Logger.TraceDebug("OnRouteUpdated");

            if (!m_workerThread.IsSameThread)
            {
                // The routes are written later on the worker thread; this handler returns at once.
                m_workerThread.QueueWorkItem<IEnumerable<NetworkRoute>>(this.UpdateNetworkRoutes, eventArgs.Configs);
                return;
            }

            this.UpdateNetworkRoutes(eventArgs.Configs);
        }

        private void OnServerRemoved(object sender, EntityRemovedEventArgs<Guid> eventArgs)
        {
            Logger.TraceDebug("OnServerRemoved");

            if (!m_workerThread.IsSameThread)
            {
                // Server IDs are copied before queuing, so the worker thread gets its own list.
                m_workerThread.QueueWorkItem<ICollection<Guid>>(this.RemoveLantedorServers, eventArgs.Ids.ToList());
                return;
            }
            this.RemoveLantedorServers(eventArgs.Ids.ToList());
        }

        private void OnServerUpdated(object sender, EntityUpdatedEventArgs<LantedorServer> eventArgs)
        {
            Logger.TraceDebug("OnServerUpdated");

            if (!m_workerThread.IsSameThread)
            {
                // Servers from either the agent or the static provider end up here, since both
                // providers' LantedorServerUpdated events are attached to this handler.
                m_workerThread.QueueWorkItem<ICollection<LantedorServer>>(this.UpdateLantedorServers, eventArgs.Configs);
                return;
            }

            this.UpdateLantedorServers(eventArgs.Configs);
        }

        /// <summary>
        /// Attached only to the static provider's StreamLocatorUpdated event.
        /// </summary>
        private void OnStreamLocatorUpdated(object sender, EntityUpdatedEventArgs<StreamLocator> eventArgs)
        {
            Logger.TraceDebug("OnStreamLocatorUpdated");
            if (!m_workerThread.IsSameThread)
            {
                // Queued without waiting; the locators are written later on the worker thread.
                m_workerThread.QueueWorkItem<ICollection<StreamLocator>>(this.UpdateStreamLocators, eventArgs.Configs);
                return;
            }

            this.UpdateStreamLocators(eventArgs.Configs);
        }

        private void OnStreamOwnerRemoved(object sender, EntityRemovedEventArgs<Guid> eventArgs)
        {
            Logger.TraceDebug("OnStreamOwnerRemoved");
            if (!m_workerThread.IsSameThread)
            {
                // Owner IDs are copied, then RemoveOwners strips each owner from its sources
                // before deleting the owner rows.
                m_workerThread.QueueWorkItem<ICollection<Guid>>(this.RemoveOwners, eventArgs.Ids.ToList());
                return;
            }
            this.RemoveOwners(eventArgs.Ids.ToList());
        }

        /// <summary>
        /// Unlike the removal handlers, this one blocks the caller until the owners are stored.
        /// </summary>
        private void OnStreamOwnerUpdated(object sender, EntityUpdatedEventArgs<StreamOwner> eventArgs)
        {
            Logger.TraceDebug("OnStreamOwnerUpdated");

            if (!m_workerThread.IsSameThread)
            {
                // Execute this on the worker thread and wait for its completion
                var waitHandle = m_workerThread.BeginWorkItem(() => this.UpdateStreamOwner(eventArgs.Configs));
                m_workerThread.EndWorkItem(waitHandle);
                return;
            }

            this.UpdateStreamOwner(eventArgs.Configs);
        }

        private void OnStreamSourceRemoved(object sender, EntityRemovedEventArgs<Guid> eventArgs)
        {
            Logger.TraceDebug("OnStreamSourceRemoved");

            if (!m_workerThread.IsSameThread)
            {
                // Source IDs are copied and RemoveSources runs later; the provider's thread does
                // not wait for the rows to go.
                m_workerThread.QueueWorkItem<ICollection<Guid>>(this.RemoveSources, eventArgs.Ids.ToList());
                return;
            }

            this.RemoveSources(eventArgs.Ids.ToList());
        }

        private void OnStreamSourceUpdated(object sender, EntityUpdatedEventArgs<StreamSource> eventArgs)
        {
            Logger.TraceDebug("OnStreamSourceUpdated");

            if (!m_workerThread.IsSameThread)
            {
                // Execute this on the worker thread and wait for its completion
                var waitHandle = m_workerThread.BeginWorkItem(() => this.UpdateStreamSource(eventArgs.Configs));
                m_workerThread.EndWorkItem(waitHandle);
                return;
            }

            this.UpdateStreamSource(eventArgs.Configs);
        }

        private void OnUnhandledException(object sender, ExceptionEventArgs e)
        {
            // Logging at error level is the only handling here for an exception thrown by a queued
            // item.
            Logger.TraceError(e.Exception, "Unhandled exception in the worker thread");
        }


        #region Public Methods
        /// <summary>
        /// Begins an asynchronous operation to retrieve <see cref="IList{MulticastAssignation}"/> for the existing <see cref="StreamSource"/>.
        /// </summary>
        /// <param name="requestContext">The streaming request context object.</param>
        /// <param name="sources">The list of <see cref="StreamSource"/>.</param>
        public IAsyncResult BeginAssignMulticastAddresses(IMediaRouterRequestContext requestContext, IList<StreamSource> sources, AsyncCallback callback, object state)
        {
            // The result object is created and returned at once;
            // AssignMulticastAddressesForExistingStreams later completes it on the worker thread
            // with either the assignations or an exception.
            var result = new AsyncResult<IList<MulticastAssignation>>(callback, state);
            m_workerThread.QueueWorkItem(() => this.AssignMulticastAddressesForExistingStreams(requestContext, sources, result));
            return result;
        }

        /// <summary>
        /// Ends the pending asynchronous operation and returns an IList of <see cref="MulticastAssignation"/> for the existing <see cref="StreamSource"/>.
        /// </summary>
        /// <param name="result">The <see cref="IAsyncResult"/></param>
        public IList<MulticastAssignation> EndAssignMulticastAddresses(IAsyncResult result)
        {
            // Only the AsyncResult type built by BeginAssignMulticastAddresses is accepted; a null
            // argument or any other IAsyncResult fails the cast and throws ArgumentException.
            var asyncResult = result as AsyncResult<IList<MulticastAssignation>>;
            if (asyncResult == null)
            {
                throw new ArgumentException("Invalid IAsyncResult provided.");
            }

            return asyncResult.EndInvoke();
        }

        /// <summary>
        /// Handles the update of a <see cref="StreamOwner"/> entity.
        /// </summary>
        /// <param name="streamOwners">The list of <see cref="StreamOwner"/>.</param>
        public void UpdateStreamOwner(IList<StreamOwner> streamOwners)
        {
            // Blocking call: off the worker thread it waits for InternalUpdateStreamOwner to
            // finish; on it, it runs inline, because waiting there would wait on itself.
            Logger.TraceDebug("UpdateStreamOwner");

            if (!m_workerThread.IsSameThread)
            {
                // Execute this on the worker thread and wait for its completion
                var waitHandle = m_workerThread.BeginWorkItem(() => InternalUpdateStreamOwner(streamOwners));
                m_workerThread.EndWorkItem(waitHandle);
                return;
            }

            InternalUpdateStreamOwner(streamOwners);
        }

        /// <summary>
        /// Handles the removal of a <see cref="StreamSource"/> entity.
        /// </summary>
        /// <param name="ownerId">The source owner id.</param>
        /// <param name="streamSources">The list of <see cref="StreamSource"/>.</param>
        public void RemoveStreamSourcesBySpecificOwner(Guid ownerId, IList<StreamSource> streamSources)
        {
            // Unlike the update methods this does not wait, so on return the owner may still be
            // attached to the sources.
            Logger.TraceDebug("RemoveStreamSource");

            if (!m_workerThread.IsSameThread)
            {
                // Queues the helper, which makes its own thread check again when it runs, and
                // finds itself already on the worker thread.
                m_workerThread.QueueWorkItem(() => StreamSourcesRemovedBySpecificOwner(streamSources, ownerId));
                return;
            }

            this.StreamSourcesRemovedBySpecificOwner(streamSources, ownerId);
        }

        /// <summary>
        /// Updates the stream sources.
        /// </summary>
        /// <param name="streamSources">The list of <see cref="StreamSource"/>.</param>
        public void UpdateStreamSource(IList<StreamSource> streamSources)
        {
            // Blocks the caller until the sources are stored; InternalUpdateStreamSource rethrows
            // after logging, so a failure does not pass silently inside the worker.
            Logger.TraceDebug("OnStreamSourceUpdated");

            if (!m_workerThread.IsSameThread)
            {
                // Execute this on the worker thread and wait for its completion
                var waitHandle = m_workerThread.BeginWorkItem(() => InternalUpdateStreamSource(streamSources));
                m_workerThread.EndWorkItem(waitHandle);
                return;
            }

            this.InternalUpdateStreamSource(streamSources);
        }


        /// <summary>
        /// Pings the configuration worker thread to validate that it is still responding.
        /// </summary>
        internal string PingConfigurationThread()
        {
            // Health report: queues an item that signals an event and waits up to 5000 ms for it;
            // if the worker is busy or stuck longer than that, the report carries an error line
            // and the worker's stack trace.
            var sb = new StringBuilder();
            bool isThreadAvailable = false;

            using (var waitLock = new AutoResetEvent(false))
            {
                try
                {
                    var waitHandle = m_workerThread.BeginWorkItem(() =>
                    {
                        try
                        {
                            // If the item runs only after the 5-second wait has timed out, the
                            // using block has already disposed waitLock and Set throws
                            // ObjectDisposedException; the catch keeps that from reaching the
                            // worker's UnhandledException handler.
                            waitLock.Set();
                        }
                        catch (Exception)
                        {
                            // The exception is simply discarded.
                        }
                    });

                    // EndWorkItem is called only after the signal arrives, so a hung worker thread
                    // can never block the ping itself.
                    if (waitLock.WaitOne(5000))
                    {
                        isThreadAvailable = true;
                        m_workerThread.EndWorkItem(waitHandle);
                    }
                }
                catch (Exception)
                {
                    // Any failure to queue or wait is reported the same way as a thread that does
                    // not answer.
                    isThreadAvailable = false;
                }
            }

            if (isThreadAvailable)
            {
                sb.AppendLine("ConfigurationWorkerThread : OK");
            }
            else
            {
                sb.AppendLine("ConfigurationWorkerThread : *** ERROR: The configuration worker thread is not responding ***");
                // The worker thread's stack shows what it is stuck on when it fails to answer.
                sb.AppendFormat("\tStack trace:\r\n{0}\r\n", CallSynchronizer.GetStackTrace(m_workerThread).Tabify());
            }

            return sb.ToString();
        }
        #endregion
        #region Private helper methods

        /// <summary>
        /// Puts each source in exactly one list according to IsMulticastAddressNeeded, keeping
        /// input order; empty input gives two empty lists.
        /// </summary>
        private static void GetMulticastAndUnicastSources(IEnumerable<StreamSource> streamSourceList, out List<StreamSource> multicastStreamSources, out List<StreamSource> unicastStreamSources)
        {
            multicastStreamSources = new List<StreamSource>();
            unicastStreamSources = new List<StreamSource>();
            foreach (var streamSource in streamSourceList)
            {
                if (streamSource.IsMulticastAddressNeeded)
                {
                    multicastStreamSources.Add(streamSource);
                }
                else
                {
                    unicastStreamSources.Add(streamSource);
                }
            }
        }

        private void AssignMulticastAddressesForExistingStreams(IMediaRouterRequestContext requestContext, IList<StreamSource> sources, AsyncResult<IList<MulticastAssignation>> asyncResult)
        {
            try
            {
                // ElapsedTime covers the time since the request, including the wait in the queue.
                // For example, with a 30 s timeout and 45 s elapsed, the request fails with a
                // TimeoutException whose message reads (45s 30s), and the warning logs the queue
                // length to show the backlog.
                if (requestContext.ElapsedTime > ApplicationConfiguration.Instance.AnnounceProcessingTimeout)
                {
                    Logger.TraceWarning("Elapsed time between request and processing time is too high ({0}s {1}s). \r\nThere are {2} work items in the configuration manager queue.", (int)requestContext.ElapsedTime.TotalSeconds, (int)ApplicationConfiguration.Instance.AnnounceProcessingTimeout.TotalSeconds, m_workerThread.QueueCount);
                    asyncResult.Complete(new TimeoutException(string.Format("Elapsed time between request and processing time is too high ({0}s {1}s)", (int)requestContext.ElapsedTime.TotalSeconds, (int)ApplicationConfiguration.Instance.AnnounceProcessingTimeout.TotalSeconds)));
                }
                else
                {
                    Logger.TraceInformation("Retrieving multicast addresses for {0} streams.", sources.Count);

                    // Logging only; it lists non-live sources and changes no data.
                    LogNotLiveStreams(sources);

                    var watch = new Stopwatch();
                    watch.Start();
                    // Lazy filter, evaluated inside Get, so only sources needing a multicast
                    // address are looked up in the database.
                    var source = sources.Where(x => x.IsMulticastAddressNeeded);
                    List<StreamSource> sourcesToUpdate;
                    List<MulticastAssignation> multicastAssignations;
                    var databaseSource = this.DataAccess.StreamSource.Get(source, false);

                    // The manager outputs the sources whose stored data it changed and the
                    // assignations to return; the changed sources are written back before
                    // completing, so the database holds the addresses handed to the caller.
                    m_multicastAddressManager.GetMulticastAddressAssignationsForExistingStreams(databaseSource, out sourcesToUpdate, out multicastAssignations);

                    DataAccess.StreamSource.Update(sourcesToUpdate);
                    watch.Stop();
                    Logger.TracePerformance("Returning {0} multicast addresses on {1} StreamSources in {2} sec.", multicastAssignations.Count, databaseSource.Count, watch.Elapsed.TotalSeconds);

                    // Completing with the list finishes the operation started by
                    // BeginAssignMulticastAddresses.
                    asyncResult.Complete(multicastAssignations);
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex, "Error retrieving multicast addresses.  Details: {0}.", ex.Message);
                // The exception becomes the result of the asynchronous operation instead of
                // escaping to the worker thread's UnhandledException handler.
                asyncResult.Complete(ex);
            }
        }

        /// <summary>
        /// Assign multicast address to new streams
        /// </summary>
        private void AssignMulticastAddressToNewStreams(List<StreamSource> streamSources, out List<MulticastAssignation> multicastAssignations)
        {
            List<StreamSource> multicastStreamSources;
            List<StreamSource> unicastStreamSources;
            // Sources are split first so that unicast sources are marked and only multicast
            // sources go through address assignment.
            GetMulticastAndUnicastSources(streamSources, out multicastStreamSources, out unicastStreamSources);

            Logger.Info?.Trace($"Assigning multicast addresses to new streams. Multicast({multicastStreamSources.Count}). Unicast({unicastStreamSources.Count}).");

            foreach (var streamSource in unicastStreamSources)
            {
                streamSource.MulticastIP = IPAddress.None.ToString();
                streamSource.MulticastPort = 0;
            }

            // First, create a dictionary to find newly added sources that have the same elementaryId (1 source/N destination)
            var sourcesWithIpAddress = streamSources.Where(o => o.IsMulticastAddressNeeded).ToList();

            // Get corresponding source from database
            var databaseSource = DataAccess.StreamSource.GetFromElementaryId(sourcesWithIpAddress.Select(s => s.ElementaryId))
                .Where(s => s.IsMulticastAddressNeeded).ToLookup(s => s.ElementaryId)
                .Select(g => g.First()).ToDictionary(s => s.ElementaryId);

            // If ElementaryId already exist reuse the multicast address of the database record
            var groupBy = sourcesWithIpAddress.ToLookup(stream => databaseSource.ContainsKey(stream.StreamSourceIdentity.ElementId));
            var add = groupBy[false].ToList();
            groupBy[true].ToList().ForEach(s =>
            {
                // Copies only IP and port from the stored record; all other fields of the new
                // source stay as they came.
                s.MulticastIP = databaseSource[s.ElementaryId].MulticastIP;
                s.MulticastPort = databaseSource[s.ElementaryId].MulticastPort;
            });

            // Second, assign multicast address to the sources
            var sourceToGroup = add.ToLookup(s => s.StreamSourceIdentity.ElementId);
            // Only the first source of each element goes to the manager, so each element gets a
            // single address; with B1 and B2 on E2, only B1 is sent, and the returned assignations
            // cover those representatives only.
            m_multicastAddressManager.GetMulticastAddressAssignationsForNewStreams(sourceToGroup.Select(g => g.First()).ToList(), out multicastAssignations);

            // Now we first have the assignation for the multi-source, the remaining of the group have to get the same.
            foreach (var group in sourceToGroup.Where(g => g.Count() > 1))
            {
                // The loop copies from the first source of each group, relying on the manager call
                // above having written the address onto it; single-source groups were already
                // filtered out by Count() > 1.
                var firstSource = group.First();
                group.Skip(1).ForEach(s =>
                {
                    s.MulticastIP = firstSource.MulticastIP;
                    s.MulticastPort = firstSource.MulticastPort;
                });
            }
        }

        /// <summary>
        /// Handle all old sources and owners
        /// </summary>
        private void HandleOldSourcesAndOwners()
        {
            // Runs once, from the constructor; every failure is caught and logged, so startup
            // continues even if the database writes fail.
            Logger.TraceInformation("Handling obsolete information from the DB");

            try
            {
                Logger.TraceDebug("Handling obsolete StreamSources by updating LastRegistered value (sources not registered after a certain time will be removed by periodic clean-up routine)");
                // Stamps every stored source with now; the hourly cleanup then deletes only those
                // that no owner has refreshed before DeleteUnusedSourceTimeout passes.
                DataAccess.StreamSource.UpdateAll(new Dictionary<string, object> { { "LastRegistered", DateTime.UtcNow } });

                // Check the config value to see if old stream owners must be cleaned
                try
                {
                    // Nested inside the outer try: if UpdateAll throws, owner deletion is skipped
                    // as well, while a failure of DeleteAll alone is logged separately and does
                    // not touch the sources update.
                    if (ApplicationConfiguration.Instance.DeleteAllStreamOwnerAtStartUp)
                    {
                        Logger.TraceDebug("Deleting obsolete StreamOwners");
                        DataAccess.StreamOwner.DeleteAll();
                    }
                }
                catch (Exception ex)
                {
                    Logger.TraceWarning(ex, "Failed to delete old StreamOwners");
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Failed to update LastRegistered value for old StreamSources");
            }

            Logger.TraceDebug("Done handling obsolete infos from DB");
        }

        private void LogNotLiveStreams(IEnumerable<StreamSource> sources)
        {
            // Returns before building the list when information logging is off, because the result
            // is only used for that log entry.
            if (!Logger.IsInformationEnabled)
            {
                return;
            }

            int notLiveCount = 0;
            StringBuilder notLiveSourceIds = new StringBuilder();
            // StreamingMode is stored as a byte, so the enum value is cast for the comparison.
            foreach (var streamSource in sources.Where(x => x.StreamingMode != (byte)Lantedor.Synergis.Common.Enumerations.StreamingMode.Live))
            {
                // Each non-live source adds one SourceId/StreamType line to the detailed message,
                // while the count goes into the summary.
                notLiveSourceIds.AppendFormat("{0}/{1}{2}", streamSource.SourceId, streamSource.StreamType, Environment.NewLine);
                notLiveCount++;
            }

            if (notLiveCount > 0)
            {
                Logger.TraceInformation(new TraceEntry("{0} StreamSource(s) are not a live stream; no multicast address required.", notLiveCount).SetDetailedMessage(notLiveSourceIds.ToString()));
            }
        }

        /// <summary>
        /// Raises the <see cref="AgentConfigurationUpdated"/> event.
        /// </summary>
        private void RaiseAgentConfigurationUpdated()
        {
            // Without subscribers nothing is raised; subscribers run on the caller, which is
            // always the worker thread here.
            if (AgentConfigurationUpdated != null)
            {
                AgentConfigurationUpdated(this, EventArgsEx.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="StaticConfigurationUpdated"/> event.
        /// </summary>
        private void RaiseConfigurationChanged()
        {
            // Shared by every write path as the single change notification.
            StaticConfigurationUpdated?.Invoke(this, EventArgsEx.Empty);
        }

        private void RegisterConfigurationProvider(IAgentConfigurationProvider configurationProvider)
        {
            // Assigned even when null, so Dispose's null check then skips unsubscribing.
            m_agentConfigurationProvider = configurationProvider;

            if (m_agentConfigurationProvider == null)
            {
                return;
            }

            m_agentConfigurationProvider.LantedorServerUpdated += this.OnServerUpdated;
        }

        private void RegisterConfigurationProvider(IStaticConfigurationProvider configurationProvider)
        {
            m_staticConfigurationProvider = configurationProvider;

            if (m_staticConfigurationProvider == null)
            {
                return;
            }

            // The same OnServerUpdated handler serves both the agent and the static provider.
            m_staticConfigurationProvider.LantedorServerUpdated += this.OnServerUpdated;
            m_staticConfigurationProvider.NetworkRouteUpdated += this.OnRouteUpdated;
            m_staticConfigurationProvider.SubnetUpdated += this.OnNetworkUpdated;
            // This event is attached here but has no matching detach in Dispose.
            m_staticConfigurationProvider.StreamLocatorUpdated += this.OnStreamLocatorUpdated;
            m_staticConfigurationProvider.NetworkRouteRemoved += this.OnRouteRemoved;
            m_staticConfigurationProvider.SubnetRemoved += this.OnNetworkRemoved;
            m_staticConfigurationProvider.LantedorServerRemoved += this.OnServerRemoved;
            m_staticConfigurationProvider.StreamSourceRemoved += this.OnStreamSourceRemoved;
            m_staticConfigurationProvider.StreamOwnerRemoved += this.OnStreamOwnerRemoved;
        }

        private void RegisterConfigurationProvider(IStreamConfigurationProvider configurationProvider)
        {
            m_streamConfigurationProvider = configurationProvider;

            if (m_streamConfigurationProvider != null)
            {
                // ConfigurationReceived is handled on the provider's thread, while owner
                // invalidation is queued to the worker thread.
                m_streamConfigurationProvider.ConfigurationReceived += OnConfigurationReceived;
                m_streamConfigurationProvider.StreamOwnerSourcesInvalidated += this.OnStreamOwnerSourcesInvalidated;
            }
        }

        private void OnStreamOwnerSourcesInvalidated(object sender, StreamOwnerReconnectedEventArgs e)
        {
            // With RemoveStreamOwnerAtDisconnection off, an invalidated owner stays attached to
            // its sources.
            if (ApplicationConfiguration.Instance.RemoveStreamOwnerAtDisconnection)
            {
                // Always queued, with no IsSameThread check, so even a call from the worker thread
                // runs later instead of inline.
                m_workerThread.QueueWorkItem<Guid>(this.RemoveOwnerFromAllSources, e.Owner);
            }
        }

        private void RemoveOwnerFromAllSources(Guid owner)
        {
            // Single-owner form, used for invalidation, so it raises the change event itself.
            this.RemoveOwnerFromAllSources(owner, true);
        }

        /// <summary>
        /// Returns whether any source was written; RemoveOwners passes false for raiseConfigChanged
        /// so that several owners produce one event. After an exception it returns false unless the
        /// update had already succeeded.
        /// </summary>
        private bool RemoveOwnerFromAllSources(Guid owner, bool raiseConfigChanged)
        {
            var isConfigurationChanged = false;
            try
            {
                Logger.TracePerformance("Removing owner {0} from all sources.", owner);
                var watch = new Stopwatch();
                watch.Start();

                // Loads only some columns, which is why the write-back below uses
                // UpdateSpecificColumns rather than a full Update.
                var sources = DataAccess.StreamSource.GetSourcesSpecificColumnsFromOwner(owner);

                var sourcesToUpdate = new List<StreamSource>();
                var ownerArray = new[]
                {
                    owner
                };
                foreach (var streamSource in sources)
                {
                    // If this owner was the source's last one, StreamOwners ends up empty and
                    // LastRegistered is set to now, so cleanup deletes the source once
                    // DeleteUnusedSourceTimeout has passed.
                    streamSource.RemoveStreamOwners(ownerArray);

                    if (string.IsNullOrWhiteSpace(streamSource.StreamOwners))
                    {
                        // Change the timestamp of the LastRegistered field since it is no longer registered by anyone.
                        streamSource.LastRegistered = DateTime.UtcNow;
                    }

                    // Every source returned for the owner is written back, whether or not it still
                    // has other owners.
                    sourcesToUpdate.Add(streamSource);
                }

                if (sourcesToUpdate.Count > 0)
                {
                    DataAccess.StreamSource.UpdateSpecificColumns(sourcesToUpdate);
                    isConfigurationChanged = true;
                }

                watch.Stop();
                Logger.TracePerformance("Updated {0} stream(s) source in {1} ms.", sourcesToUpdate.Count, watch.Elapsed.TotalMilliseconds);

                if (isConfigurationChanged)
                {
                    Logger.TraceDebug("{0} StreamSource updated.", sourcesToUpdate.Count);

                    if (raiseConfigChanged)
                    {
                        RaiseConfigurationChanged();
                    }
                }
            }
            catch (Exception handledException)
            {
                Logger.TraceError(handledException, "Error while updating StreamSource configuration.  Details: {0}", handledException.Message);
            }
            return isConfigurationChanged;
        }

        private void OnStreamSourcesRemovedBySpecificOwner(object sender, StreamSourceDeletedBySpecificOwnerEventArgs e)
        {
            // The event arguments map onto the same routine, which does its own worker-thread
            // check.
            StreamSourcesRemovedBySpecificOwner(e.SourcesDeleted, e.Owner);
        }

        private void RemoveLantedorServers(ICollection<Guid> lantedorServers)
        {
            try
            {
                // Delete is called even for an empty collection; the change event depends on how
                // many IDs came in, not on how many rows were deleted.
                Logger.TraceInformation("Removing {0} server entities.", lantedorServers.Count);
                DataAccess.LantedorServer.Delete(lantedorServers);

                if (lantedorServers.Count > 0)
                {
                    RaiseConfigurationChanged();
                }
            }
            catch (Exception handledException)
            {
                Logger.TraceError(handledException, "Error removing Server entities.");
            }
        }

        private void RemoveNetworkRoutes(ICollection<Guid> networkRoutes)
        {
            try
            {
                Logger.TraceInformation("Removing {0} NetworkRoute entities.", networkRoutes.Count);
                // For example, three route IDs that match no stored row still raise the change
                // event, because only the input count is checked.
                DataAccess.NetworkRoute.Delete(networkRoutes);

                if (networkRoutes.Count > 0)
                {
                    RaiseConfigurationChanged();
                }
            }
            catch (Exception handledException)
            {
                Logger.TraceError(handledException, "Error removing NetworkRoute entities.");
            }
        }

        private void RemoveNetworks(ICollection<Guid> networkList)
        {
            // Joins every ID into the debug line, so a large removal produces a long entry.
            Logger.TraceDebug($"RemoveNetworks({string.Join(",", networkList)})");

            try
            {
                Logger.TraceInformation("Removing {0} Subnet entities.", networkList.Count);
                DataAccess.Subnet.Delete(networkList);

                if (networkList.Count > 0)
                {
                    RaiseConfigurationChanged();
                }
            }
            catch (Exception handledException)
            {
                Logger.TraceError(handledException, "Error removing Subnet entities.");
            }
        }

        private void RemoveOwners(ICollection<Guid> owners)
        {
            try
            {
                bool configurationChanged = false;
                foreach (var owner in owners)
                {
                    // Owners are first detached from their sources with events suppressed; the |=
                    // keeps true once any source has changed.
                    configurationChanged |= this.RemoveOwnerFromAllSources(owner, false);
                }

                // Owner rows are deleted after being detached from sources. For example, with
                // owners X and Y, X on two sources and Delete returning 1, the flag is true and
                // one event is raised.
                var deleted = DataAccess.StreamOwner.Delete(owners);
                configurationChanged |= deleted > 0;
                if (configurationChanged)
                {
                    RaiseConfigurationChanged();
                }
            }
            catch (Exception handledException)
            {
                Logger.TraceError(handledException, "Error while removing StreamOwners.  Details: {0}", handledException.Message);
            }
        }

        private void RemoveSources(ICollection<Guid> sources)
        {
            try
            {
                // Stored sources are read before deletion because their multicast endpoints are
                // needed for Deallocate; once the rows are deleted those endpoints can no longer
                // be read from the database.
                var streamSources = DataAccess.StreamSource.Get(sources);
                m_multicastAddressManager.Deallocate(streamSources.Select(o => o.MulticastEndPoint));
                DataAccess.StreamSource.DeleteBySourceId(sources);

                if (sources.Count > 0)
                {
                    // Raised whenever the input was not empty, even if no stored source matched.
                    RaiseConfigurationChanged();
                }
            }
            catch (Exception handledException)
            {
                Logger.TraceError(handledException, "Error while removing StreamSources.  Details: {0}", handledException.Message);
            }
        }

        private void StreamSourcesRemovedBySpecificOwner(IList<StreamSource> deletedSources, Guid owner)
        {
            Logger.TraceDebug("StreamSourcesRemovedBySpecificOwner");

            // Queues without waiting; this check is what makes both the public removal method and
            // the event route end up on the worker thread.
            if (!m_workerThread.IsSameThread)
            {
                m_workerThread.QueueWorkItem<IList<StreamSource>, Guid>(this.StreamSourcesRemovedBySpecificOwner, deletedSources, owner);
                return;
            }

            try
            {
                Logger.TracePerformance("Removing {0} from {1} sources.", owner, deletedSources.Count);
                var watch = new Stopwatch();
                watch.Start();

                // Distinct uses the source's own equality, which the log below describes as same
                // identifiers. For example, 5 inputs with one duplicate give 4 distinct sources.
                var streamSources = deletedSources.Distinct().ToList();

                if (deletedSources.Count != streamSources.Count)
                {
                    Logger.TraceInformation("Found some duplicate StreamSource. {0} items with the same identifiers as others.", deletedSources.Count - streamSources.Count);
                }

                // Get returns pairs whose second item is null for sources not in the database;
                // those are dropped, so of the 4 distinct sources, 3 stored ones would be updated.
                var sources = DataAccess.StreamSource.Get(streamSources, false).Where(x => x.Item2 != null).Select(x => x.Item2).ToList();

                var sourcesToUpdate = new List<StreamSource>();
                var ownerArray = new[]
                {
                    owner
                };
                foreach (var streamSource in sources)
                {
                    // As in RemoveOwnerFromAllSources, a source left without owners gets
                    // LastRegistered set to now, so the hourly cleanup can delete it later.
                    streamSource.RemoveStreamOwners(ownerArray);

                    if (string.IsNullOrWhiteSpace(streamSource.StreamOwners))
                    {
                        // Change the timestamp of the LastRegistered field since it is no longer registered by anyone.
                        streamSource.LastRegistered = DateTime.UtcNow;
                    }

                    sourcesToUpdate.Add(streamSource);
                }

                if (sourcesToUpdate.Count > 0)
                {
                    // Full-row Update here, because these sources were loaded with Get and not as
                    // specific columns.
                    DataAccess.StreamSource.Update(sourcesToUpdate);
                }

                watch.Stop();
                // Logs the raw input count next to the number actually updated, for example 5 and
                // 3.
                Logger.TracePerformance("Updated {0} stream(s) source ({1} updated) in {2} ms.", deletedSources.Count, sourcesToUpdate.Count, watch.Elapsed.TotalMilliseconds);

                if (sourcesToUpdate.Count > 0)
                {
                    Logger.TraceDebug("{0} StreamSource updated.", sourcesToUpdate.Count);

                    RaiseConfigurationChanged();
                }
            }
            catch (Exception handledException)
            {
                Logger.TraceError(handledException, "Error while updating StreamSource configuration.  Details: {0}", handledException.Message);
            }
        }

        private void UpdateLantedorServers(ICollection<LantedorServer> lantedorServers)
        {
            try
            {
                var added = new List<LantedorServer>();
                var updated = new List<LantedorServer>();

                foreach (var lantedorServer in lantedorServers)
                {
                    // Each server is classified by Id, one database lookup per server.
                    var server = DataAccess.LantedorServer.Get(lantedorServer.Id);

                    if (server == null)
                    {
                        added.Add(lantedorServer);
                    }
                    else
                    {
                        updated.Add(lantedorServer);
                    }
                }

                if (added.Count > 0)
                {
                    try
                    {
                        // A failed insert is logged and rethrown to the outer catch, which logs it
                        // again; the updates and events below are then skipped.
                        DataAccess.LantedorServer.Add(added);
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceError(ex, "Could not add {0} lantedorServers", added.Count);
                        throw;
                    }
                }
                if (updated.Count > 0)
                {
                    DataAccess.LantedorServer.Update(updated);
                }

                if (added.Count > 0 || updated.Count > 0)
                {
                    Logger.TraceDebug("{0} LantedorServer added {1} LantedorServer updated.", added.Count, updated.Count);
                    // Agent event first, then the static one; both come only when something was
                    // added or updated.
                    RaiseAgentConfigurationUpdated();
                    RaiseConfigurationChanged();
                }
            }
            catch (Exception handledException)
            {
                Logger.TraceError(handledException, "Error while updating Servers configuration.  Details: {0}", handledException.Message);
            }
        }

        private void UpdateNetworkRoutes(IEnumerable<NetworkRoute> networkRoutes)
        {
            try
            {
                IList<NetworkRoute> added = new List<NetworkRoute>();
                IList<NetworkRoute> updated = new List<NetworkRoute>();

                foreach (var networkRoute in networkRoutes)
                {
                    // Routes are matched by SubnetFrom, SubnetTo and BoRouteGuid, not by Id.
                    IList<NetworkRoute> databaseRoutes = DataAccess.NetworkRoute.GetBySubnetAndBoRouteGuid(networkRoute.SubnetFrom, networkRoute.SubnetTo, networkRoute.BoRouteGuid);
                    if (databaseRoutes.Count == 0)
                    {
                        added.Add(networkRoute);
                    }
                    else
                    {
                        // The incoming route takes the Id of the first stored match, so Update
                        // targets that existing row; for example, a match with Id 42 makes the
                        // incoming route Id 42.
                        networkRoute.Id = databaseRoutes[0].Id;
                        updated.Add(networkRoute);
                    }
                }

                if (added.Count > 0)
                {
                    DataAccess.NetworkRoute.Add(added);
                }
                if (updated.Count > 0)
                {
                    DataAccess.NetworkRoute.Update(updated);
                }

                if (added.Count > 0 || updated.Count > 0)
                {
                    Logger.TraceDebug("{0} NetworkRoute added {1} NetworkRoute updated.", added.Count, updated.Count);
                    RaiseConfigurationChanged();
                }
            }
            catch (Exception handledException)
            {
                Logger.TraceError(handledException, "Error while updating Route configuration.  Details: {0}", handledException.Message);
            }
        }

        private void UpdateStreamLocators(IEnumerable<StreamLocator> streamLocators)
        {
            try
            {
                // Each locator is looked up, then added or updated on its own, one database call
                // per step.
                foreach (var streamLocator in streamLocators)
                {
                    if (DataAccess.StreamLocator.Get(streamLocator.Id) == null)
                    {
                        DataAccess.StreamLocator.Add(streamLocator);
                    }
                    else
                    {
                        DataAccess.StreamLocator.Update(streamLocator);
                    }
                }

                // Raised after the loop with no check for changes, so even an empty batch notifies
                // subscribers, unlike the other update methods.
                if (StaticConfigurationUpdated != null)
                {
                    StaticConfigurationUpdated(this, EventArgsEx.Empty);
                }
            }
            catch (Exception handledException)
            {
                Logger.TraceError(handledException, "Error while updating federated MediaRouter configuration.  Details: {0}", handledException.Message);
            }
        }

        private void InternalUpdateStreamOwner(IEnumerable<StreamOwner> streamOwners)
        {
            try
            {
                // Servers converted during this batch, so that several owners naming the same
                // unknown server convert it only once.
                var gsAdded = new List<LantedorServer>();

                var added = new List<StreamOwner>();
                var updated = new List<StreamOwner>();

                foreach (var streamOwner in streamOwners)
                {
                    var server = streamOwner.LantedorServer;
                    // Looks in the database first, then among the servers already converted in
                    // this batch.
                    var localGs = DataAccess.LantedorServer.Get(server) ?? gsAdded.FirstOrDefault(x => x.Id.Equals(server));
                    if (localGs == null)
                    {
                        var bos = m_datastoreProxy.EntityManager.GetEntity<IBOServer>(server);
                        if (bos == null)
                        {
                            Logger.TraceError("Can't import stream owner :{0}, beacause it belongs to an unknown LantedorServer {1}", streamOwner.Id, streamOwner.LantedorServer);
                            // An owner whose server is neither stored locally nor known to the
                            // entity manager is skipped: it is neither added nor updated.
                            continue;
                        }
                        localGs = m_entityConverter.ToLantedorServer(bos, false);

                        // If conversion yields null, the server is not queued for insertion, but
                        // the owner below is still classified and stored.
                        if (localGs != null)
                        {
                            gsAdded.Add(localGs);
                        }

                    }
                    // Owners are classified by Id only after their server has been resolved.
                    if (DataAccess.StreamOwner.Get(streamOwner.Id) == null)
                    {
                        added.Add(streamOwner);
                    }
                    else
                    {
                        updated.Add(streamOwner);
                    }
                }

                if (gsAdded.Count > 0)
                {
                    // Servers are stored before owners, so every server that could be resolved
                    // exists when the owner rows are written; the static provider also receives
                    // the new servers.
                    DataAccess.LantedorServer.Add(gsAdded);
                    m_staticConfigurationProvider.UpdateServers(gsAdded);
                }

                if (added.Count > 0)
                {
                    DataAccess.StreamOwner.Add(added);
                }

                if (updated.Count > 0)
                {
                    DataAccess.StreamOwner.Update(updated);
                }

                if (added.Count > 0 || updated.Count > 0)
                {
                    Logger.TraceDebug("{0} StreamOwner added {1} StreamOwner updated.", added.Count, updated.Count);
                    RaiseConfigurationChanged();
                }
            }
            catch (Exception handledException)
            {
                Logger.TraceError(handledException, "Error while updating StreamOwner configuration.  Details: {0}", handledException.Message);
                // Unlike most update methods here, the exception is rethrown after logging, so it
                // leaves the worker item.
                throw;
            }
        }

        private void InternalUpdateStreamSource(IList<StreamSource> sources)
        {
            try
            {
                Logger.TracePerformance("Updating {0} stream source.", sources.Count);
                var watch = new Stopwatch();
                watch.Start();

                // Duplicates are dropped by the source's own equality before any database access;
                // the count of dropped items is logged.
                var streamSources = sources.Distinct().ToList();

                if (sources.Count != streamSources.Count)
                {
                    Logger.TraceInformation("Found some duplicate StreamSource. {0} items with the same identifiers as others.", sources.Count - streamSources.Count);
                }


                // Stored matches are keyed by StreamSourceIdentity, and the incoming sources are
                // split on whether their identity is among those keys.
                var databaseSources = DataAccess.StreamSource.Get(streamSources, true).Where(x => x.Item2 != null).Select(x => x.Item2).ToDictionary(stream => stream.StreamSourceIdentity);
                var groupBy = streamSources.ToLookup(stream => databaseSources.ContainsKey(stream.StreamSourceIdentity));

                // New sources go into a set, and that same set is both assigned addresses and
                // inserted.
                var add = new HashSet<StreamSource>(groupBy[false]);
                var update = groupBy[true].ToList();
                var sourcesToUpdate = new List<StreamSource>();

                foreach (var s in update)
                {
                    var match = databaseSources[s.StreamSourceIdentity];

                    // If the source is the same, skip it, no need to make an update
                    if (
                        (match.StreamOwners ?? "").Equals(s.StreamOwners ?? "")
                        && (match.Sdp ?? "").Trim().Equals((s.Sdp ?? "").Trim())
                        && (match.Association ?? "").Equals(s.Association ?? "")
                        && match.Transport.Equals(s.Transport))
                    {
                        continue;
                    }

                    // The incoming owners are merged into the stored owner list rather than
                    // replacing it, while Sdp, Association and Transport are overwritten.
                    match.AddStreamOwners(s.GetStreamOwnerInfos(), s.PriorizeOwners);
                    match.Sdp = s.Sdp;
                    match.Association = s.Association;
                    match.Transport = s.Transport;
                    // Set to DateTime.MinValue, unlike the removal paths, which stamp the current
                    // time.
                    match.LastRegistered = DateTime.MinValue;

                    sourcesToUpdate.Add(match);
                }

                int newCount = add.Count;
                if (newCount > 0)
                {
                    List<MulticastAssignation> multicastAssignations;
                    // Addresses are assigned before the insert so that the new rows are stored
                    // with them; the assignations list itself is not used here.
                    this.AssignMulticastAddressToNewStreams(add.ToList(), out multicastAssignations);
                    DataAccess.StreamSource.Add(add);
                    Logger.TraceInformation("Added {0} new stream source.", newCount);
                }
                if (sourcesToUpdate.Count > 0)
                {
                    DataAccess.StreamSource.Update(sourcesToUpdate);
                }
                watch.Stop();
                Logger.TracePerformance("Updated {0} stream(s) source ({1} added {2} updated) in {3} ms.", sources.Count, newCount, sourcesToUpdate.Count, watch.Elapsed.TotalMilliseconds);

                // Uses update.Count, which also counts matched sources skipped as unchanged. For
                // example, 3 incoming with 2 matches of which 1 is unchanged give 1 added and 1
                // written, and the event is raised; 2 unchanged matches and nothing new still
                // raise it.
                if (add.Count > 0 || update.Count > 0)
                {
                    Logger.TraceDebug("{0} StreamSource added {1} StreamSource updated.", add.Count, update.Count);

                    RaiseConfigurationChanged();
                }
            }
            catch (Exception handledException)
            {
                Logger.TraceError(handledException, "Error while updating StreamSource configuration.  Details: {0}", handledException.Message);
                throw;
            }
        }

        private void UpdateSubnets(ICollection<Subnet> subnets)
        {
            try
            {
                ICollection<Subnet> added = new List<Subnet>();
                ICollection<Subnet> updated = new List<Subnet>();

                foreach (var subnet in subnets)
                {
                    // Subnets are classified by Id, one lookup per subnet.
                    if (DataAccess.Subnet.Get(subnet.Id) == null)
                    {
                        added.Add(subnet);
                    }
                    else
                    {
                        updated.Add(subnet);
                    }
                }

                // The default network ID comes from the first subnet in the batch flagged as
                // default and is set before the writes; a batch with no default subnet leaves it
                // unchanged.
                if (subnets.Any(x => x.IsDefaultNetwork))
                {
                    DataAccess.Subnet.DefaultNetworkId = subnets.First(x => x.IsDefaultNetwork).Id;
                }

                if (added.Count > 0)
                {
                    DataAccess.Subnet.Add(added);
                }
                if (updated.Count > 0)
                {
                    DataAccess.Subnet.Update(updated);
                }

                if (added.Count > 0 || updated.Count > 0)
                {
                    // The detailed listing is built only when debug logging is on, since it walks
                    // every added and updated subnet.
                    if (Logger.IsDebugEnabled)
                    {
                        var sb = new StringBuilder();
                        sb.AppendLine("Added");
                        foreach (var sub in added)
                        {
                            sb.AppendFormat("{0} {1} {2} {3}", sub.Id, sub.Transport, sub.StreamLocator, Environment.NewLine);
                        }
                        sb.AppendLine("Updated");
                        foreach (var sub in updated)
                        {
                            sb.AppendFormat("{0} {1} {2} {3}", sub.Id, sub.Transport, sub.StreamLocator, Environment.NewLine);
                        }

                        Logger.TraceDebug(new TraceEntry("{0} Subnet added {1} Subnet updated.", added.Count, updated.Count) { DetailedMessage = sb.ToString() });
                    }

                    // Raised only when at least one subnet was added or updated, after both
                    // writes.
                    RaiseConfigurationChanged();
                }
            }
            catch (Exception handledException)
            {
                Logger.TraceError(handledException, "Error while updating Network configuration.  Details: {0}", handledException.Message);
            }
        }
        #endregion
    }
}
