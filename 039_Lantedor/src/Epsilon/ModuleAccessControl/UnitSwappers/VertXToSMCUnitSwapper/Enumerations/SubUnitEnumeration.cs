namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Enumerations
{
  /// <summary>
  /// Represent VertX SubUnit Extension Type that we can find in acAccessControlUnits table
  /// </summary>
  public enum SubUnitEnumeration
  {
    /// <summary>
    /// Values are consecutive from 0 in model order.
    /// </summary>
    V100 = 0, V200 = 1, V300 = 2
  }
}
