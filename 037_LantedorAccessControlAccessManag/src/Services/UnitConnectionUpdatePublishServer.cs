/*
 * Tracks which applications asked to follow a unit connection and forwards each creation progress
 * report to them. OnCreationProgressReport and Subscribe only post messages. The work happens in
 * the Handle overloads that the auto-dispatch base class calls for each message type. Subscribe
 * stores an (application, request id) pair under the connection identifier in
 * m_registeredInterestedApplications. Publish looks up those pairs, and SendUnitUpdate writes one
 * AddUnitProgressAction per subscriber into the event queue. A report that counts as done removes
 * the identifier's registrations, so later reports reach no one until an application subscribes
 * again. Unsubscribe changes nothing.
 */
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.AccessControl.UnitManagement;
using Lantedor.AccessControl.UnitManagement.UnitConnection.Scheduler;
using Lantedor.AccessControl.UnitManagement.UnitConnection;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Actions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.AccessControl.Utils;
using Lantedor.Synergis.Routables.Actions.Unit;

// UnitConnectionUpdatePublishServer relays unit connection progress updates to the subscribed applications.

namespace Lantedor.AccessControl.AccessManager.Services
{
    // Inside the namespace, so that it is found before the Lantedor.Synergis namespace.
    using Synergis = Lantedor.Synergis.Common.Enumerations;
    /// <summary>
    /// The base class dispatches each message type to its own Handle overload. The bool state
    /// parameter is never read by these handlers.
    /// </summary>
    internal class UnitConnectionUpdatePublishServer :
        StatefulMessageBasedServiceAutoDispatch<UnitConnectionUpdateSubscriberMessage,
            bool, /* sm state: not used */
            UnitConnectionUpdateSubscriberMessage.Publish,
            UnitConnectionUpdateSubscriberMessage.Subscribe,
            UnitConnectionUpdateSubscriberMessage.Unsubscribe>,
        IUnitConnectionUpdateSubscriber
    {

        /// <summary>
        /// One subscription entry: the application to notify and the request id echoed back so it
        /// can match updates to its request.
        /// </summary>
        public class InterestedApplication : IEquatable<InterestedApplication>
        {
            public Guid Application { get; set; }
            public Guid CorrelationId { get; set; }

            /// <summary>
            /// Decides when a connection's subscriptions can be dropped. A null or
            /// non-CreationProgress event is never done.
            /// </summary>
            public static bool IsDone(ConnectionInProgressUpdate evt)
            {
                var progress = evt as CreationProgress;
                // Either condition is enough: State Done with Percent 40 counts as done, and so
                // does Percent 100 with any other state.
                if (progress != null && progress.State == ManualUnitEnrollmentState.Done || // state indicates done
                    progress != null && progress.Percent == 100)
                    return true;

                return false;
            }

            public static bool operator !=(InterestedApplication left, InterestedApplication right)
            {
                return !object.Equals(left, right);
            }

            public static bool operator ==(InterestedApplication left, InterestedApplication right)
            {
                return object.Equals(left, right);
            }

            /// <summary>
            /// Two entries are equal only when both Application and CorrelationId match. Distinct
            /// in the Subscribe handler relies on this.
            /// </summary>
            public bool Equals(InterestedApplication other)
            {
                if (other is null)
                    return false;
                if (ReferenceEquals(this, other))
                    return true;
                if (Application.Equals(other.Application))
                    return CorrelationId.Equals(other.CorrelationId);

                return false;
            }

            public override bool Equals(object obj)
            {
                if (obj is null)
                    return false;
                if (ReferenceEquals(this, obj))
                    return true;
                if (obj.GetType() != GetType())
                    return false;
                return Equals((InterestedApplication) obj);
            }

            /// <summary>
            /// Only Application is hashed. Equal entries always share a hash, while entries from
            /// one application with different correlation ids share a hash but stay distinct.
            /// </summary>
            public override int GetHashCode()
            {
                return Application.GetHashCode();
            }
        }

        /// <summary>
        /// Used to look up the subscriber and source applications and to add the progress routables
        /// to the event manager.
        /// </summary>
        private readonly IDatastoreProxy m_proxy;
        /// <summary>
        /// Runs the event transactions that add the progress actions and queues their commits.
        /// </summary>
        private readonly IProxyEntityUpdaterService m_proxyentityUpdater;

        /// <summary>
        /// Keeps track of which application are interested in which unit's updates
        /// </summary>
        private readonly IDictionary<string /* guid of unit */, IEnumerable<InterestedApplication>> m_registeredInterestedApplications = new Dictionary<string, IEnumerable<InterestedApplication>>();

        /// <summary>
        /// The base receives the service name, a false flag and a thread pool named after the
        /// service.
        /// </summary>
        public UnitConnectionUpdatePublishServer(IDatastoreProxy proxy,
                                                 IProxyEntityUpdaterService proxyentityUpdater) : base("UnitConnectionUpdatePublishServer", false, new NetDelegatedThreadPool("UnitConnectionUpdatePublishServer"))
        {
            m_proxyentityUpdater = proxyentityUpdater;
            m_proxy = proxy;
        }

        public void OnCreationProgressReport(string unitConnectionIdentifier, byte extensionType, CreationProgress progress)
        {
            // The identifier fills both the ReportUnitIp and UnitConnectionIdentifier arguments of
            // Publish. The EndPointDescription sent to subscribers therefore carries that
            // identifier string.
            Post(new UnitConnectionUpdateSubscriberMessage.Publish(extensionType, progress, unitConnectionIdentifier, unitConnectionIdentifier));
        }

        protected override Task<bool> Handle(bool enteringState, UnitConnectionUpdateSubscriberMessage.Publish message)
        {
            Logger.Debug?.Trace(message.ToString());

            var unitConnectionIdentifier = message.UnitConnectionIdentifier;
            var progress = message.ProgressReport;
            var extensionType = message.ExtensionType;
            var reportedIp = message.ReportUnitIp;
            // notify interested observers that a progress report has happen
            if (!m_registeredInterestedApplications.TryGetValue(unitConnectionIdentifier, out IEnumerable<InterestedApplication> interestedApplications))
                interestedApplications = Enumerable.Empty<InterestedApplication>();

            // Each registered entry becomes a (application guid, correlation id) tuple, and
            // SendUnitUpdate sends one action for each of them.
            SendUnitUpdate(unitConnectionIdentifier, 
                           extensionType, 
                           reportedIp, 
                           progress,
                           interestedApplications.Select(ia => Tuple.Create(ia.Application, ia.CorrelationId)));

            // Removal happens after the update is sent, so the final report still reaches every
            // subscriber before its registration is dropped.
            if (InterestedApplication.IsDone(progress))
                m_registeredInterestedApplications.Remove(unitConnectionIdentifier);

            return Task.FromResult(true);
        }

        protected override Task<bool> Handle(bool enteringState, UnitConnectionUpdateSubscriberMessage.Subscribe message)
        {
            var sourceApp = message.GuidSourceApp;

            var remoteConnectionIdentifier = message.UnitConnectionIdentifier;

            // query the source app.
            var byGuid = new EntityGuidQuery();
            // Queries the source application by guid with configuration and observation flags.
            // SendUnitUpdate later looks that application up with GetEntity and skips any
            // subscriber it cannot find.
            byGuid.AddQuery(sourceApp, Synergis.EntityType.Application, Synergis.ValidFlags.Configuration | Synergis.ValidFlags.Observation);
            m_proxy.EntityManager.ExecuteEntityQuery(byGuid);

            // The request id is stored as the correlation id, which SendUnitUpdate later returns
            // as the action's RequestId.
            var interestedApplication = new InterestedApplication() {Application = sourceApp, CorrelationId = message.RequestId};

            // keep up with who is listening, duplicates are not counted.
            if (m_registeredInterestedApplications.TryGetValue(remoteConnectionIdentifier, out IEnumerable<InterestedApplication> existingInterestedList))
            {
                // New entries are appended to the sequence already stored for this connection
                // identifier.
                m_registeredInterestedApplications[remoteConnectionIdentifier] = existingInterestedList.Concat(new[] {interestedApplication});
            }
            else
                m_registeredInterestedApplications[remoteConnectionIdentifier] = new[] { interestedApplication };

            // Repeated subscriptions collapse under InterestedApplication equality. Subscribing
            // (A, R1) twice leaves one entry, while (A, R1) and (A, R2) leave two.
            m_registeredInterestedApplications[remoteConnectionIdentifier] = m_registeredInterestedApplications[remoteConnectionIdentifier].Distinct();

            return Task.FromResult(true);
        }

        /// <summary>
        /// Acknowledges the message without touching any registration; entries are only removed by
        /// a done progress report.
        /// </summary>
        protected override Task<bool> Handle(bool enteringState, UnitConnectionUpdateSubscriberMessage.Unsubscribe message)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Place a new entity action in the event queue to notify the subscribers that a progress updage has come in.
        /// Messages are queued up in the config store, with the correlation id to match up the 
        /// <see cref="AddUnitProgressAction"/> to the originating request.
        /// </summary>
        /// <param name="subscribers">The correlation id for which observer will get the updates</param>
        /// <param name="creationProcess">The actual data</param>
        /// <param name="remoteConnectionIdentifier">The unit's guid</param>
        /// <param name="extensionType">The extension type of the controller.  This is used to distinguish the UI elements belonging to the source extension</param>
        private void SendUnitUpdate(string remoteConnectionIdentifier,
                                    byte extensionType,
                                    string reportUnitIp,
                                    CreationProgress creationProcess,
                                    IEnumerable<Tuple<Guid, Guid>> subscribers)
        {
            // A null progress report sends nothing, not even to registered subscribers.
            if (creationProcess is CreationProgress unityProcess == false)
                return;

            string[] formatParameters;

            var state = unityProcess.State;
            var error = unityProcess.Error;
            var percent = unityProcess.Percent;
            // Format holds either an int resource id or a string. Format = 42 gives ResourceId 42
            // with parameters built from FormatParameters. Format = "text" gives ResourceId 0 and
            // the single parameter "text". A null FormatParameters gives an empty array.
            var idResource = unityProcess.Format is int i ? i : 0;
            if (unityProcess.Format is string)
                formatParameters = new[] {unityProcess.Format as string};
            else
                formatParameters = ((object[])unityProcess.FormatParameters ?? new object[0]).Select(o => o.ToString()).ToArray();

            // The format values are computed once and shared. Each subscriber still gets its own
            // action, addressed to its application and carrying its own correlation id.
            foreach (var subscriber in subscribers)
            {
                // Subscribers whose application entity cannot be found are skipped without any
                // error.
                var localApplication = m_proxy.EntityManager.GetEntity<IBOApplication>(subscriber.Item1);
                if (localApplication == null)
                    continue;

                var correlationId = subscriber.Item2;

                // The action is built and added inside one event transaction, using the
                // transaction id passed to the lambda.
                DirectoryProxyBridge.Events.DoEventTransaction(m_proxyentityUpdater, new Action<int>[] {
                    tid =>
                    {
                        // If ActionBuilder does not produce an AddUnitProgressAction, the
                        // transaction adds nothing for this subscriber.
                        if (ActionBuilder.Build(Synergis.ActionType.AddUnitProgress) is AddUnitProgressAction addUnitProgressAction == false)
                            return;
                        
                        addUnitProgressAction.SourceApplication = m_proxy.ApplicationGuid;
                        addUnitProgressAction.Recipient = localApplication.EntityGuid;
                        addUnitProgressAction.Timestamp = DateTime.UtcNow;
                        addUnitProgressAction.DestinationApplications.Add(localApplication.EntityGuid);
                        addUnitProgressAction.UnitType = extensionType;
                        addUnitProgressAction.EndPointDescription = reportUnitIp;
                        addUnitProgressAction.RequestId = correlationId;
                        addUnitProgressAction.State = state;
                        addUnitProgressAction.DeviceSpecificErrorCode = error;
                        addUnitProgressAction.ProgressPercent = percent;
                        addUnitProgressAction.ResourceId = idResource;
                        addUnitProgressAction.FormatParameters = formatParameters;

                        // Runs after all fields are set and before the routable is added, with
                        // this application's guid and the current user's guid.
                        DiscoveryHelpers.InitializeManualAction(addUnitProgressAction, m_proxy.ApplicationGuid, m_proxy.CurrentUserGuid);

                        m_proxy.EventManager.AddRoutable(tid, addUnitProgressAction);
                    }}); 

                // A commit is queued after each subscriber's transaction; its callback ignores the
                // result it receives.
                m_proxyentityUpdater.QueueCommit(er =>
                                                 {
                                                 });
            };
        }

        /// <summary>
        /// Only posts the request; the registration takes effect when the Subscribe handler
        /// processes it.
        /// </summary>
        public void Subscribe(string uniqueID,
                              Guid guidSourceApp,
                              Guid requestId)
        {
            Post(new UnitConnectionUpdateSubscriberMessage.Subscribe(guidSourceApp, requestId, uniqueID));
        }
    }
}
