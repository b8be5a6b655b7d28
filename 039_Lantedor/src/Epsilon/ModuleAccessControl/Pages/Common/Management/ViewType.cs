namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management
{
  /// <summary>
  /// Represents the view types.
  /// </summary>
  public enum ViewType
  {
    /// <summary>
    /// The details view type.
    /// </summary>
    Details,

    /// <summary>
    /// The tiles view type.
    /// </summary>
    Tiles
  }
}
