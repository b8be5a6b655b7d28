namespace Lantedor.AccessControl.Module.Configurations.AccessControlUnit
{
  /// <summary>
  /// Defines the view mode.
  /// </summary>
  public enum ViewMode
  {
    /// <summary>
    ///The flat view
    /// </summary>
    Flat,

    /// <summary>
    ///The hierarchical view
    /// </summary>
    Hierarchical
  }
}
