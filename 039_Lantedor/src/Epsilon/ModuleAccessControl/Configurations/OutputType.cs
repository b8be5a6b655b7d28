using Lantedor.Platform.Common.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
  /// <summary>
  /// Output type.
  /// </summary>
  public enum OutputType
  {
    /// <summary>
    /// Door lock.
    /// </summary>
    [Enumeration(ResourceId = 1026)]
    DoorLock,
    /// <summary>
    /// Buzzer.
    /// </summary>
    [Enumeration(ResourceId = 2079)]
    Buzzer
  }
}
