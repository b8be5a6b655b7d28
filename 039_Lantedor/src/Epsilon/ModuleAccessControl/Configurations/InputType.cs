using Lantedor.Platform.Common.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
  /// <summary>
  /// Input type.
  /// </summary>
  public enum InputType
  {
    /// <summary>
    /// REX.
    /// </summary>
    [Enumeration(ResourceId = 67108978)]
    RexAlpha,
    /// <summary>
    /// REX.
    /// </summary>
    [Enumeration(ResourceId = 67108979)]
    RexOmega,
    /// <summary>
    /// REX.
    /// </summary>
    [Enumeration(ResourceId = 501)]
    RexBoth,
    /// <summary>
    /// Door sensor.
    /// </summary>
    [Enumeration(ResourceId = 568)]
    DoorSensor,
    /// <summary>
    /// Pull station.
    /// </summary>
    [Enumeration(ResourceId = 500)]
    PullStation,
    /// <summary>
    /// Entry sensor.
    /// </summary>
    [Enumeration(ResourceId = 67108980)]
    EntrySensorAlpha,
    /// <summary>
    /// Entry sensor.
    /// </summary>
    [Enumeration(ResourceId = 67108981)]
    EntrySensorOmega
  }
}
