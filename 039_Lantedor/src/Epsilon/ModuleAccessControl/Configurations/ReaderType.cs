using Lantedor.Platform.Common.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
  /// <summary>
  /// Reader type.
  /// </summary>
  public enum ReaderType
  {
    /// <summary>
    /// Alpha type.
    /// </summary>
    [Enumeration(ResourceId = 67108982)]
    CardReaderAlpha,
    /// <summary>
    /// Omega type.
    /// </summary>
    [Enumeration(ResourceId = 67108983)]
    CardReaderOmega
  }
}
