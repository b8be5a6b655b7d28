using Lantedor.Platform.Common.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
  /// <summary>
  /// Offline synchronization mode.
  /// </summary>
  public enum OfflineSynchronizationModeDetail
  {
    /// <summary>
    /// Automatic.
    /// </summary>
    [Enumeration(ResourceId = 1657)]
    Automatic,
    /// <summary>
    /// Schedule (daily).
    /// </summary>
    [Enumeration(ResourceId = 2170)]
    ScheduleDaily,
    /// <summary>
    /// Schedule (weekly).
    /// </summary>
    [Enumeration(ResourceId = 2178)]
    ScheduleWeekly,
    /// <summary>
    /// None.
    /// </summary>
    [Enumeration(ResourceId = 9968)]
    None
  }
}
