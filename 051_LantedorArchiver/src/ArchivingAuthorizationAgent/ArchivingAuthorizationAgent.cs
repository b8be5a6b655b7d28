/*
 * Puts a locked, service-facing layer over an ArchivingAuthorizationModule. Each
 * IArchivingAuthorizationAgent call takes SyncRoot, forwards its arguments to the module and
 * traces the request at debug level, logging any exception as a warning instead of passing it to
 * the caller. Register also creates a proxy to the agent's ArchiverAgent service and subscribes to
 * its loss, so OnAgentLost can unregister the agent from the module and release the proxy. The
 * module's ArchivingChanged event is passed on unchanged to this class's own subscribers. Disposal
 * detaches from the module, disposes it, and unsubscribes every stored proxy before clearing the
 * map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lantedor.Archiver.Common;
using Lantedor.Diagnostics.Logging;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Publishing;

namespace Lantedor.Archiver.ArchivingAuthorizationAgent
{
    /// <summary>
    /// Manages ArchivingAuthorization responsibility. It consumes the services exposed by some other service that have
    /// the responsibility of managing system resources, figures out what subsystem can archive which entity, resolves
    /// conflicts, and raises an event when the need to connect/disconnect permissions change for an archiver.
    /// </summary>
    public class ArchivingAuthorizationAgent : LantedorService, IArchivingAuthorizationAgent
    {
        #region Service

        /// <summary>
        /// Invoked when some archiving overwrite changed
        /// </summary>
        public event EventHandler<ArchivingChangeRequestsEventArgs> ArchivingChanged;

        /// <summary>
        /// Creates a new instance of ArchivingAuthorizationAgent
        /// </summary>
        public ArchivingAuthorizationAgent()
        {
            // SyncRoot has to exist before the lock statement can use it, so it is assigned first,
            // outside the lock.
            SyncRoot = new object();
            lock (SyncRoot)
            {
                Module = new ArchivingAuthorizationModule();
                // Subscribing here, before any agent can register, means every change the module
                // raises reaches OnArchivingChanged and, through it, the public event.
                Module.ArchivingChanged += OnArchivingChanged;
                // Hosts maps each registered agent id to its proxy, using FairGuidComparer.Default
                // as the key comparer.
                Hosts = new Dictionary<Guid, IArchiverAgent>(FairGuidComparer.Default);
            }
        }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        protected override void OnDispose()
        {
            lock (SyncRoot)
            {
                // Detaching before Module.Dispose stops the disposing module from raising
                // ArchivingChanged through this instance while it is being torn down.
                Module.ArchivingChanged -= OnArchivingChanged;
                Module.Dispose();

                foreach (IArchiverAgent service in Hosts.Values)
                {
                    // Each proxy is subscribed in Register, so it is unsubscribed here; otherwise
                    // a later loss notification could run OnAgentLost on a disposed instance.
                    ServiceProxy.UnsubscribeServiceLost(service, OnAgentLost);
                }

                Hosts.Clear();
            }
        }

        private void OnAgentLost(object sender, ServiceLostEventArgs e)
        {
            lock (SyncRoot)
            {
                try
                {
                    // If the URI cannot be parsed, GetGuid only logs an error and still returns
                    // the value left by the failed parse, so the steps below run with that id.
                    Guid agentId = GetGuid(e.ServiceUri);
                    
                    // The module forgets the agent before its proxy is released, so the agent has
                    // no authorizations left even if the cleanup below throws.
                    Module.Unregister(agentId);

                    IArchiverAgent service;
                    // TryGetValue leaves service null when the id is unknown, for example after a
                    // failed Register. Remove on a missing key simply returns false, so that case
                    // passes through without an exception.
                    Hosts.TryGetValue(agentId, out service);
                    if (service != null)
                    {
                        ServiceProxy.UnsubscribeServiceLost(service, OnAgentLost);
                    }
                    Hosts.Remove(agentId);

                    ServiceLogger.TraceDebug("OnAgentLost {0} {1}", e.ServiceUri, e.Reason);
                }
                catch (Exception exception)
                {
                    // This handler runs as a proxy callback, so exceptions are logged rather than
                    // rethrown into the notifying code.
                    ServiceLogger.TraceWarning(exception);
                }
            }
        }

        private void OnArchivingChanged(object sender, ArchivingChangeRequestsEventArgs e)
        {
            // The join is built only when performance tracing is on. It writes one line per
            // request, e.g. "agent:A entity:E CanArchive:True".
            if (ServiceLogger.IsPerformanceEnabled)
            {
                ServiceLogger.TracePerformance("OnArchivingChanged requests:\r\n{0}", string.Join("\r\n", e.Requests.Select(x => string.Format("agent:{0} entity:{1} CanArchive:{2}", x.AgentId, x.EntityId, x.CanArchive))));
            }

            // Copying the delegate to a local first means a subscriber that leaves between the
            // null check and the call cannot cause a NullReferenceException.
            var eventHandler = ArchivingChanged;
            if (eventHandler != null)
                eventHandler(this, e);
        }

        #endregion

        #region Commands

        [UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "ArchivingAuthorizationConfiguration", Description = "Display the ArchivingAuthorization configuration")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This method is exposed as a command on the logger, and the logger requires it to be non-static.")]
        public string Configuration()
        {
            // Returns the module's Configuration text directly, without taking SyncRoot.
            return Module.Configuration;
        }

        #endregion

        #region IArchivingAuthorizationAgent

        public void AddEncoders(Guid agentId, List<Guid> encoders)
        {
            lock (SyncRoot)
            {
                try
                {
                    // The module is updated first, and the trace is built only when debug is
                    // enabled and the list is not empty. A failure in either is caught below and
                    // logged as a warning.
                    Module.AddEncoders(agentId, encoders);
                    if (ServiceLogger.IsDebugEnabled && encoders.Count > 0)
                    {
                        TraceEntry traceEntry = new TraceEntry();
                        StringBuilder detailedMessage = new StringBuilder();
                        traceEntry.Message = "AddEncoders for {0} entities.";
                        traceEntry.MessageArguments = new object[]
                        {
                            encoders.Count
                        };
                        // The first id is appended after the agent id on the same line. For agent
                        // X and encoders A and B, the detail reads "AgentId: X A\r\n B\r\n".
                        detailedMessage.AppendFormat("AgentId: {0}", agentId);
                        foreach (Guid encoderId in encoders)
                        {
                            detailedMessage.AppendFormat(" {0}\r\n", encoderId);
                        }
                        traceEntry.DetailedMessage = detailedMessage.ToString();
                        ServiceLogger.TraceDebug(traceEntry);
                    }
                }
                catch (Exception ex)
                {
                    ServiceLogger.TraceWarning(ex);
                }
            }
        }

        public void Register(Guid agentId)
        {
            lock (SyncRoot)
            {
                try
                {
                    // The module registration runs before the proxy is built. For a duplicate
                    // agentId, Hosts.Add throws ArgumentException, which the catch only logs; by
                    // then the module call has run and the new proxy is subscribed, while Hosts
                    // keeps the earlier proxy.
                    Module.Register(agentId);

                    // The proxy URI comes from the agent's domain, for example
                    // "gspot://{agent}/ArchiverAgent_{agent}/ArchiverAgent".
                    string uri = GetUri(agentId);
                    IArchiverAgent service = ServicePortal.CreateServiceProxy<IArchiverAgent>(uri);
                    // This subscription is how OnAgentLost learns that the agent is gone.
                    // OnDispose and OnAgentLost undo it.
                    ServiceProxy.SubscribeServiceLost(service, OnAgentLost);
                    Hosts.Add(agentId, service);

                    ServiceLogger.TraceDebug("Register {0}", agentId);
                }
                catch (Exception ex)
                {
                    ServiceLogger.TraceWarning(ex);
                }
            }
        }

        public void RemoveEncoders(Guid agentId, List<Guid> encoders)
        {
            lock (SyncRoot)
            {
                try
                {
                    // This mirrors AddEncoders: the module is updated first, then a debug trace is
                    // written that carries the count and the ids in the same "AgentId: X A\r\n
                    // B\r\n" layout.
                    Module.RemoveEncoders(agentId, encoders);
                    if (ServiceLogger.IsDebugEnabled && encoders.Count > 0)
                    {
                        TraceEntry traceEntry = new TraceEntry();
                        StringBuilder detailedMessage = new StringBuilder();
                        traceEntry.Message = "RemoveEncoders for {0} entities.";
                        traceEntry.MessageArguments = new object[]
                        {
                            encoders.Count
                        };
                        detailedMessage.AppendFormat("AgentId: {0}", agentId);
                        foreach (Guid encoderId in encoders)
                        {
                            detailedMessage.AppendFormat(" {0}\r\n", encoderId);
                        }
                        traceEntry.DetailedMessage = detailedMessage.ToString();
                        ServiceLogger.TraceDebug(traceEntry);
                    }
                }
                catch (Exception ex)
                {
                    ServiceLogger.TraceWarning(ex);
                }
            }
        }

        public void SetMastershipness(Guid agentId, MastershipChangeRequests requests)
        {
            lock (SyncRoot)
            {
                try
                {
                    // The detailed trace lists each request's EntityId with its Master value, one
                    // per line. It is written only when debug is enabled and at least one request
                    // was passed.
                    Module.SetMastershipness(agentId, requests);
                    if (ServiceLogger.IsDebugEnabled && requests.Count > 0)
                    {
                        TraceEntry traceEntry = new TraceEntry();
                        StringBuilder detailedMessage = new StringBuilder();
                        traceEntry.Message = "SetMastershipness for {0} entities.";
                        traceEntry.MessageArguments = new object[]
                        {
                            requests.Count
                        };
                        detailedMessage.AppendFormat("AgentId: {0}", agentId);
                        foreach (var request in requests)
                        {
                            detailedMessage.AppendFormat(" {0} {1}\r\n", request.EntityId, request.Master);
                        }
                        traceEntry.DetailedMessage = detailedMessage.ToString();
                        ServiceLogger.TraceDebug(traceEntry);
                    }
                }
                catch (Exception ex)
                {
                    ServiceLogger.TraceWarning(ex);
                }
            }
        }

        public void SetRunningState(Guid agentId, RunningStateChangeRequests requests)
        {
            lock (SyncRoot)
            {
                try
                {
                    // Works like SetMastershipness, except that each traced line carries the
                    // request's IsRunning flag.
                    Module.SetRunningState(agentId, requests);
                    if (ServiceLogger.IsDebugEnabled && requests.Count > 0)
                    {
                        TraceEntry traceEntry = new TraceEntry();
                        StringBuilder detailedMessage = new StringBuilder();
                        traceEntry.Message = "SetRunningState for {0} entities.";
                        traceEntry.MessageArguments = new object[]
                        {
                            requests.Count
                        };
                        detailedMessage.AppendFormat("AgentId: {0}", agentId);
                        foreach (var request in requests)
                        {
                            detailedMessage.AppendFormat(" {0} {1}\r\n", request.EntityId, request.IsRunning);
                        }
                        traceEntry.DetailedMessage = detailedMessage.ToString();
                        ServiceLogger.TraceDebug(traceEntry);
                    }
                }
                catch (Exception ex)
                {
                    ServiceLogger.TraceWarning(ex);
                }
            }
        }

        public void SetRedundant(Guid agentId, RedundantChangeRequests requests)
        {
            lock (SyncRoot)
            {
                try
                {
                    // Works like SetMastershipness, except that each traced line carries the
                    // request's IsRedundant flag.
                    Module.SetRedundant(agentId, requests);
                    if (ServiceLogger.IsDebugEnabled && requests.Count > 0)
                    {
                        TraceEntry traceEntry = new TraceEntry();
                        StringBuilder detailedMessage = new StringBuilder();
                        traceEntry.Message = "SetRedundant for {0} entities.";
                        traceEntry.MessageArguments = new object[]
                        {
                            requests.Count
                        };
                        detailedMessage.AppendFormat("AgentId: {0}", agentId);
                        foreach (var request in requests)
                        {
                            detailedMessage.AppendFormat(" {0} {1}\r\n", request.EntityId, request.IsRedundant);
                        }
                        traceEntry.DetailedMessage = detailedMessage.ToString();
                        ServiceLogger.TraceDebug(traceEntry);
                    }
                }
                catch (Exception ex)
                {
                    ServiceLogger.TraceWarning(ex);
                }
            }
        }

        public void SetPriority(Guid agentId, int priority)
        {
            lock (SyncRoot)
            {
                try
                {
                    // Unlike the list-based calls, the priority is traced on every call, and it is
                    // traced only after the module has accepted it.
                    Module.SetPriority(agentId, priority);
                    ServiceLogger.TraceDebug("SetPriority {0} {1}", agentId, priority);
                }
                catch (Exception ex)
                {
                    ServiceLogger.TraceWarning(ex);
                }
            }
        }

        private string GetUri(Guid agentId)
        {            
            // The domain id from ArchiverAgent.GetAgentDomain is joined to the role's agent
            // service id with an underscore to name the domain, while the agent id itself serves
            // as the server part.
            Guid entryId = ArchiverAgent.GetAgentDomain(agentId);
            // The agent is the service "ArchiverAgent" of the domain "ArchiverAgent_{agent}" on its
            // own server (the agent's id), as the role creates it.
            return Lantedor.ServiceModel.GSpot.GSpotProtocol.CreateUri(agentId, Role.ArchiverRole.AgentServiceId + "_" + entryId, Role.ArchiverRole.AgentServiceId);
        }

        /// <summary>
        /// Turns a proxy URI back into an agent id. A parse failure is logged as an error but not
        /// signalled to the caller, so OnAgentLost continues with whatever id the parse produced.
        /// </summary>
        private Guid GetGuid(string uri)
        {
            Guid agentId;
            if (!ArchiverAgent.TryGetAgentIdFromUri(uri, out agentId))
            {
                ServiceLogger.TraceError("Unable to retrieve agent ID from uri: " + uri);
            }
            return agentId;
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Holds one proxy per successfully registered agent, keyed by agent id. It is read and
        /// written only while SyncRoot is held.
        /// </summary>
        private Dictionary<Guid, IArchiverAgent> Hosts { get; set; }

        /// <summary>
        /// Receives every forwarded call and owns the authorization state. It is created in the
        /// constructor and disposed in OnDispose.
        /// </summary>
        private ArchivingAuthorizationModule Module { get; set; }

        /// <summary>
        /// Serializes the registration, encoder, state and loss handlers, so that the module calls
        /// and the Hosts updates of one request never interleave with those of another.
        /// </summary>
        private object SyncRoot { get; set; }

        #endregion
    }
}
