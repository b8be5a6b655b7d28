using System;
using System.Collections.Generic;
using System.Globalization;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables
{
    public enum RoutableType
    {
        Event,
        Action,
        // Named by 054.
        ResponseAction,
        // Named by 039's door credential reader, for the events of the event bus: the same kind as Event.
        V1Event = Event,
    }

    /// <summary>A message routed through the Directory's event bus: an event that happened or an action to carry out.</summary>
    public abstract class Routable
    {
        public abstract RoutableType RoutableType { get; }
    }
}

namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>Something that happened on an entity, at a time (UTC).</summary>
    public abstract class Event : Routable
    {
        public override RoutableType RoutableType { get { return RoutableType.Event; } }

        public Guid SourceEntity { get; set; }
        /// <summary>The application the event came from.</summary>
        public Guid SourceApplication { get; set; }
        public DateTime Timestamp { get; set; }

        /// <summary>The type of the event.</summary>
        public EventType Type { get; set; }

        /// <summary>The number of the translated name of the event type, 0 when it has none.</summary>
        public int EventName
        {
            get
            {
                var attribute = Type.GetEnumerationAttribute();
                return attribute == null ? 0 : attribute.ResourceId;
            }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} on {1} at {2:o}", GetType().Name, SourceEntity, Timestamp);
        }
        /// <summary>The kind of the event within its type (an access denied event's reason, a parking session's cause), 0 when it has none.</summary>
        public int SubType { get; set; }
    }

    /// <summary>A PTZ event caused by a user of an application.</summary>
    public abstract class PtzUserEvent : Event
    {
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public Guid ApplicationId { get; set; }

        public override string ToString()
        {
            return base.ToString() + string.Format(CultureInfo.InvariantCulture, " by {0} ({1}) from {2}", UserName, UserId, ApplicationId);
        }
    }

    /// <summary>A user started moving the camera.</summary>
    public class PtzActivatedEvent : PtzUserEvent { }

    /// <summary>A user set or cleared an explicit lock on the camera.</summary>
    public class PtzLockedEvent : PtzUserEvent { }

    /// <summary>The camera has been idle for its idle delay.</summary>
    public class PtzStoppedEvent : Event { }

    /// <summary>A user zoomed the camera in.</summary>
    public class ZoomByUserEvent : PtzUserEvent { }

    /// <summary>The zoom hold of the camera ran out.</summary>
    public class ZoomByUserStoppedEvent : PtzUserEvent { }
}

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>A request routed to the entity named as its recipient.</summary>
    public abstract class Action : Routable
    {
        public override RoutableType RoutableType { get { return RoutableType.Action; } }

        public Guid Recipient { get; set; }

        /// <summary>The application (client or role) that sent the action.</summary>
        public Guid SourceApplication { get; set; }
        /// <summary>When the action was sent (UTC).</summary>
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;
        public bool HandledByClient { get; set; }
        public bool LocalServerAction { get; set; }
        public bool HandleByServer { get; set; } = true;
        /// <summary>True while the recipient is a group still to be expanded to its members.</summary>
        public bool NeedsExpansion { get; set; }
        public Guid ConditionalEntity { get; set; }
        public Guid ExternalEntity { get; set; }
        public Guid ExternalSystem { get; set; }
        /// <summary>The entity types the recipients may have; empty for any.</summary>
        public System.Collections.Generic.List<Lantedor.Synergis.Common.Enumerations.EntityType> RecipientEntityTypes { get; } = new System.Collections.Generic.List<Lantedor.Synergis.Common.Enumerations.EntityType>();
        /// <summary>The applications the action is sent to; empty for the recipient's owner.</summary>
        public System.Collections.Generic.List<Guid> DestinationApplications { get; } = new System.Collections.Generic.List<Guid>();
        /// <summary>The schedule during which the action applies (043's enroller sets it).</summary>
        public Guid Schedule { get; set; }

        /// <summary>The kind of action; set by ActionBuilder, Unknown otherwise.</summary>
        public ActionType ActionType { get; protected internal set; }

        /// <summary>The number of the translated name of the action type, 0 when it has none.</summary>
        public int ActionName
        {
            get
            {
                var attribute = ActionType.GetEnumerationAttribute();
                return attribute == null ? 0 : attribute.ResourceId;
            }
        }

        /// <summary>The event that triggered the action (an event-to-action), or null for an action sent by itself.</summary>
        public Lantedor.Synergis.Routables.Events.Event SourceEvent { get; set; }

        /// <summary>The small image of the action type, or the generic action image when the type has none.</summary>
        public Lantedor.Sentinel.Common.Enumerations.Images.SmallImage Icon
        {
            get
            {
                var attribute = ActionType.GetEnumerationAttribute();
                return attribute != null && attribute.SmallImage != Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.None
                    ? attribute.SmallImage
                    : Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.Action;
            }
        }

        /// <summary>True for actions whose recipient may be a wildcard (the source of the triggering event).</summary>
        public virtual bool IsWildcardSupported
        {
            get { return false; }
        }

        /// <summary>Every entity the action is sent to: the recipient when one is set.</summary>
        public virtual IEnumerable<Guid> AllRecipients
        {
            get
            {
                if (Recipient != Guid.Empty)
                {
                    yield return Recipient;
                }
            }
        }
    }

    /// <summary>A PTZ command of a user, on a camera, from an application.</summary>
    public interface IPtzCommand
    {
        Guid CameraId { get; }
        Guid UserId { get; }
        Guid UserAppId { get; }
        PtzCommandType CommandType { get; }
        int Parameter1 { get; }
        int Parameter2 { get; }
        string Parameter3 { get; }
    }

    /// <summary>Base of the PTZ actions the system sends by itself: addressed to the recipient, from no user.</summary>
    public abstract class PtzAction : Action, IPtzCommand
    {
        public Guid CameraId { get { return Recipient; } }
        public Guid UserId { get { return Guid.Empty; } }
        public Guid UserAppId { get { return Guid.Empty; } }
        public abstract PtzCommandType CommandType { get; }
        public abstract int Parameter1 { get; }
        public int Parameter2 { get { return 0; } }
        public string Parameter3 { get { return null; } }
    }

    /// <summary>Moves the recipient to a preset.</summary>
    public class GoToPresetAction : PtzAction
    {
        public int PresetId { get; set; }
        public override PtzCommandType CommandType { get { return PtzCommandType.GotoPreset; } }
        public override int Parameter1 { get { return PresetId; } }
    }

    /// <summary>Runs a pattern on the recipient.</summary>
    public class RunPatternAction : PtzAction
    {
        public int PatternId { get; set; }
        public override PtzCommandType CommandType { get { return PtzCommandType.RunPattern; } }
        public override int Parameter1 { get { return PatternId; } }
    }

    /// <summary>Adds entries to the Directory's activity trail.</summary>
    public class InsertActivityTrailsAction : Action
    {
        public InsertActivityTrailsAction()
        {
            InsertList = new List<Lantedor.Synergis.Routables.Actions.AuditTrail.ActivityTrailInfo.ActivityTrailInfo>();
        }

        public List<Lantedor.Synergis.Routables.Actions.AuditTrail.ActivityTrailInfo.ActivityTrailInfo> InsertList { get; private set; }
    }
}

namespace Lantedor.Synergis.Routables.Actions.AuditTrail.ActivityTrailInfo
{
    /// <summary>One activity trail entry: who did what, to which entity, from which machine and application.</summary>
    public class ActivityTrailInfo
    {
        public string InitiatorEntityName { get; set; }
        public Guid InitiatorEntityId { get; set; }
        public EntityType InitiatorEntityType { get; set; }
        public string InitiatorEntityVersion { get; set; }
        public ActivityType Activity { get; set; }
        public EventType Event { get; set; }
        public string Description { get; set; }
        public Guid ImpactedEntityId { get; set; }
        public string ImpactedEntityName { get; set; }
        public EntityType ImpactedEntityType { get; set; }
        public string ImpactedEntityVersion { get; set; }
        public string Machine { get; set; }
        public ApplicationType ApplicationType { get; set; }
        public string ApplicationVersion { get; set; }
    }
}
