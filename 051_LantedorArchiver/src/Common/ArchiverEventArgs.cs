// The events IArchiver declares, written from IArchiver and ArchiverManager: the recording
// engine's wrapper raises them and the manager raises them again. Nothing in the first commit
// reads a member of them, so they carry only the entity they are about.
using System;

namespace Lantedor.Archiver.Common.EventArgs
{
    /// <summary>An event of the recording engine, by its name.</summary>
    public class OmnicastEventArgs : System.EventArgs
    {
        public OmnicastEventArgs(Guid entityId, string eventName)
        {
            EntityId = entityId;
            EventName = eventName;
        }

        public Guid EntityId { get; private set; }
        public string EventName { get; private set; }
    }

    /// <summary>A camera started or stopped recording.</summary>
    public class RecordingStateChangedEventArgs : System.EventArgs
    {
        public RecordingStateChangedEventArgs(Guid cameraId, bool isRecording)
        {
            CameraId = cameraId;
            IsRecording = isRecording;
        }

        public Guid CameraId { get; private set; }
        public bool IsRecording { get; private set; }
    }

    /// <summary>The engine needs a security token for a stream.</summary>
    public class SecurityTokenRequestEventArgs : System.EventArgs
    {
        public SecurityTokenRequestEventArgs(Guid context)
        {
            Context = context;
        }

        public Guid Context { get; private set; }
    }

    /// <summary>The engine found an entity it archives.</summary>
    public class EntityDiscoveredEventArgs : System.EventArgs
    {
        public EntityDiscoveredEventArgs(Guid entityId)
        {
            EntityId = entityId;
        }

        public Guid EntityId { get; private set; }
    }

    /// <summary>The configuration of an archived entity changed.</summary>
    public class EntityConfigurationChangedEventArgs : System.EventArgs
    {
        public EntityConfigurationChangedEventArgs(Guid entityId)
        {
            EntityId = entityId;
        }

        public Guid EntityId { get; private set; }
    }

    /// <summary>The engine removed an entity.</summary>
    public class EntityRemovedByArchiverEventArgs : System.EventArgs
    {
        public EntityRemovedByArchiverEventArgs(Guid entityId)
        {
            EntityId = entityId;
        }

        public Guid EntityId { get; private set; }
    }
}
