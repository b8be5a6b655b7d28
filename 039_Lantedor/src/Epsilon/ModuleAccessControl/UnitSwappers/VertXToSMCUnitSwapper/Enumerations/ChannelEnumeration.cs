namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Enumerations
{
  /// <summary>
  /// Represents VertX Channel Extension Type that we can find in acAccessPoints table.
  /// </summary>
  public enum ChannelEnumeration
  {
    /// <summary>
    /// Values step by 16 per channel, e.g. C is 2 × 16 = 32.
    /// </summary>
    A = 0, B = 16, C = 32, D = 48
  }
}
