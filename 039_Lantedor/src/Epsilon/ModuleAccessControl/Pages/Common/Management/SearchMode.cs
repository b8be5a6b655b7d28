namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management
{
  /// <summary>
  /// Represents the search modes.
  /// </summary>
  public enum SearchMode
  {
    /// <summary>
    /// The text search mode.
    /// </summary>
    Text,

    /// <summary>
    /// The entity search mode.
    /// </summary>
    Entity,

    /// <summary>
    /// The advanced search mode.
    /// </summary>
    Advanced
  }
}
