// Written from its callers (ArchiverAgent, ArchivingAuthorizationProxy, ArchiveTransferManager).
using System;

namespace Lantedor.Archiver.Common.HeathMonitoring
{
    /// <summary>How a health message weighs: a recovery, a warning or an error.</summary>
    public enum HealthMessageType
    {
        Success,
        Warning,
        Error,
    }

    /// <summary>
    /// A health message of the agent. Its context names what it is about: a later message of the
    /// same context replaces it, and a success clears it.
    /// </summary>
    [Serializable]
    public class HealthMessage
    {
        public HealthMessage(string context, string message, HealthMessageType type, Guid sourceId, string details)
        {
            Context = context ?? string.Empty;
            Message = message ?? string.Empty;
            Type = type;
            SourceId = sourceId;
            Details = details ?? string.Empty;
            Timestamp = DateTime.UtcNow;
        }

        public string Context { get; private set; }
        public string Message { get; private set; }
        public HealthMessageType Type { get; private set; }
        public Guid SourceId { get; private set; }
        public string Details { get; private set; }
        public DateTime Timestamp { get; private set; }

        public static HealthMessage Success(string context, string message, Guid sourceId = default(Guid))
        {
            return new HealthMessage(context, message, HealthMessageType.Success, sourceId, null);
        }

        public static HealthMessage Warning(string context, string message, Guid sourceId = default(Guid))
        {
            return new HealthMessage(context, message, HealthMessageType.Warning, sourceId, null);
        }

        public static HealthMessage Warning(string context, string message, Exception exception, Guid sourceId = default(Guid))
        {
            return new HealthMessage(context, message, HealthMessageType.Warning, sourceId, exception == null ? null : exception.Message);
        }

        public static HealthMessage Error(string context, string message, string details, Guid sourceId = default(Guid))
        {
            return new HealthMessage(context, message, HealthMessageType.Error, sourceId, details);
        }

        public override string ToString()
        {
            return string.Format("{0} [{1}] {2}{3}", Type, Context, Message, Details.Length > 0 ? ": " + Details : string.Empty);
        }
    }
}
