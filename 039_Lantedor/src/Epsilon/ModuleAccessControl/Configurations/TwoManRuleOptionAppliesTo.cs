using Lantedor.Platform.Common.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
  /// <summary>
  /// Indicates which doors of two-man are affected by the options.
  /// </summary>
  public enum TwoManRuleOptionAppliesTo
  {
    /// <summary>
    /// Both.
    /// </summary>
    Both,
    /// <summary>
    /// Side A.
    /// </summary>
    SideAOnly,
    /// <summary>
    /// Side B.
    /// </summary>
    SideBOnly
  }
}
