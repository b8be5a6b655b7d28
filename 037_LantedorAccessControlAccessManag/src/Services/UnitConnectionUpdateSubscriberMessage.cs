/*
 * Defines the messages that UnitConnectionUpdatePublishServer posts to itself: Subscribe registers
 * an application and request id for a unit connection, Publish carries one progress report, and
 * Unsubscribe carries no data. All values are get-only properties set in the constructors. The
 * ToString overrides give the text that the Publish handler writes to its debug trace.
 */
using Lantedor.AccessControl.UnitManagement;
using Lantedor.AccessControl.Utils;
using System;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>
    /// The base class is abstract with a protected constructor. The server dispatches on the three
    /// nested sealed types.
    /// </summary>
    public abstract class UnitConnectionUpdateSubscriberMessage
    {
        protected UnitConnectionUpdateSubscriberMessage()
        {
        }

        public sealed class Subscribe : UnitConnectionUpdateSubscriberMessage
        {
            public override string ToString()
            {
                return string.Format("[{0}] = GuidSourceApp: {1}, RequestId: {2}, UnitConnectionIdentifier: {3}",
                                     nameof(UnitConnectionUpdateSubscriberMessage) + '.' + nameof(Subscribe),
                                     GuidSourceApp,
                                     RequestId,
                                     UnitConnectionIdentifier);
            }

            public Guid GuidSourceApp { get; }
            public Guid RequestId { get; }
            public string UnitConnectionIdentifier { get; }

            /// <summary>
            /// Parameter names match the property names, so each assignment needs the this. prefix
            /// to reach the property.
            /// </summary>
            public Subscribe(Guid GuidSourceApp, Guid RequestId, string UnitConnectionIdentifier)
            {
                this.GuidSourceApp = GuidSourceApp;
                this.RequestId = RequestId;
                this.UnitConnectionIdentifier = UnitConnectionIdentifier;
            }
        }

        public sealed class Unsubscribe : UnitConnectionUpdateSubscriberMessage
        {
            public Unsubscribe()
            {
            }
        }

        public sealed class Publish : UnitConnectionUpdateSubscriberMessage
        {
            /// <summary>
            /// ReportUnitIp comes before UnitConnectionIdentifier in the parameter list, and both
            /// are strings, so swapping them at a call site still compiles.
            /// </summary>
            public Publish(byte ExtensionType, CreationProgress ProgressReport, string ReportUnitIp, string UnitConnectionIdentifier)
            {
                this.ExtensionType = ExtensionType;
                this.ProgressReport = ProgressReport;
                this.ReportUnitIp = ReportUnitIp;
                this.UnitConnectionIdentifier = UnitConnectionIdentifier;
            }

            /// <summary>
            /// ProgressReport?.ToString() lets a message with a null report still format for
            /// tracing.
            /// </summary>
            public override string ToString()
            {
                return string.Format("[{0}] = ExtensionType: {1}, ProgressReport: {2}, UnitConnectionIdentifier: {3}, ReportUnitIp: {4}",
                                     nameof(UnitConnectionUpdateSubscriberMessage) + '.' + nameof(Publish),
                                     ExtensionType,
                                     ProgressReport?.ToString(),
                                     UnitConnectionIdentifier,
                                     ReportUnitIp);
            }
            public byte ExtensionType { get; }
            public CreationProgress ProgressReport { get; }
            public string ReportUnitIp { get; }
            public string UnitConnectionIdentifier { get; }
        }
    }
}
