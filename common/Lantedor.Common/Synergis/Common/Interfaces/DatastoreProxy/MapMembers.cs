using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.VideoSurveillance.Common.Enumerations;

// Members of the directory interfaces that the map library (047) calls.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public partial interface IDatastoreProxy
    {
        /// <summary>The alarms of the system; null when the connection offers none.</summary>
        IAlarmManager AlarmManager { get; }
    }

    /// <summary>Triggers and acknowledges the alarms of the system.</summary>
    public interface IAlarmManager
    {
        /// <summary>Starts triggering the alarm; the recipient count comes back in triggerRecipient.</summary>
        void BeginTriggerAlarm(Guid alarm, ref int triggerRecipient);
    }

    public static class SystemConfigurationExtensions
    {
        /// <summary>The data of the system configuration's element of the type with this id, or null.</summary>
        public static string GetSystemConfigElement(this IBOSystemConfiguration configuration, SystemConfigurationType type, Guid elementId)
        {
            return configuration.GetSystemConfigElements(type).FirstOrDefault(e => e.Id == elementId)?.Data;
        }
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBOEntity
    {
        /// <summary>The custom icon chosen for the entity; empty for its type's icon.</summary>
        Guid CustomIcon { get; }

        /// <summary>True for an entity of a federated system.</summary>
        bool IsFederated { get; }
    }

    public partial interface IBOCamera
    {
        bool IsPtz { get; }

        bool IsMotionThresholdExceeded { get; }

        RecordingState RecordingState { get; }

        bool IsFeatureSupported(CameraFeatureCapabilties feature);

        /// <summary>Moves the PTZ camera to the preset; false when it cannot.</summary>
        bool GotoPreset(int preset);
    }

    public partial interface IBOUser
    {
        /// <summary>The map (or the area that holds it) opened by default for the user.</summary>
        Guid DefaultMapId { get; }
    }

    public partial interface IBOSystemConfiguration
    {
        /// <summary>The role that serves the system's private maps.</summary>
        Guid MapManagerId { get; }
    }
}
