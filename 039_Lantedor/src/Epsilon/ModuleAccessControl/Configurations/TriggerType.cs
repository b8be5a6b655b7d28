using Lantedor.Platform.Common.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
  /// <summary>
  /// Trigger type for alarms.
  /// </summary>
  public enum TriggerType
  {
    /// <summary>
    /// Off.
    /// </summary>
    [Enumeration(ResourceId = 2473)]
    Off,
    /// <summary>
    /// Event.
    /// </summary>
    [Enumeration(ResourceId = 11769)]
    Event,
    /// <summary>
    /// Alarm.
    /// </summary>
    [Enumeration(ResourceId = 11768)]
    Alarm
  }
}
