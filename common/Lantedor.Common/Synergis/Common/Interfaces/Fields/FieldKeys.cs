// Written from its callers in 054: the keys a content keeps its fields under, each its own name.
namespace Lantedor.Synergis.Common.Interfaces.Fields
{
    /// <summary>
    /// Each constant equals its own name. Constants are compiled into the code that uses them, so a
    /// changed value reaches another assembly only when that assembly is rebuilt.
    /// </summary>
    public static class FieldKeys
    {
        public const string AccessPointGuid = "AccessPointGuid";
        public const string ActivityType = "ActivityType";
        public const string CameraGuid = "CameraGuid";
        public const string CashRegisterGuid = "CashRegisterGuid";
        public const string EventDescription = "EventDescription";
        /// <summary>
        /// EventTime and EventTimestamp are different keys: a field stored under one of them is not
        /// found under the other.
        /// </summary>
        public const string EventTime = "EventTime";
        public const string EventTimestamp = "EventTimestamp";
        public const string ImpactedEntityId = "ImpactedEntityId";
        public const string IncidentGuid = "IncidentGuid";
        public const string Notes = "Notes";
        public const string SequenceGuid = "SequenceGuid";
        public const string SerializedDescription = "SerializedDescription";
        public const string Snapshot = "Snapshot";
        public const string SourceEntityGuid = "SourceEntityGuid";
        public const string ThumbnailField = "ThumbnailField";
        public const string VideoFile = "VideoFile";
    }
}
