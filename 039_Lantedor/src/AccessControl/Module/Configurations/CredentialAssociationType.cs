namespace Lantedor.AccessControl.Module.Configurations
{
  /// <summary>
  /// Defines credential association types.
  /// </summary>
  public enum CredentialAssociationType
  {
    /// <summary>
    ///Not defined
    /// </summary>
    None,

    /// <summary>
    /// Existing credential association
    /// </summary>
    Existing,

    /// <summary>
    /// New credential association
    /// </summary>
    New
  }
}
