// Written from its callers: 040's event-history reports (cardholder, credential, unit, asset, credential request).
namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>A report of the events of access-control entities over a time range.</summary>
    public abstract class ActivityReportBase : AccessControlReport
    {
        // The fields every activity report's events have (040's unit activity report names them).
        public const string EventTimestamp = "EventTimestamp";
        public const string EventName = "EventName";
        public const string UnitName = "UnitName";
        public const string UnitModel = "UnitModel";
        public const string UnitTypeName = "UnitTypeName";

    }
}
