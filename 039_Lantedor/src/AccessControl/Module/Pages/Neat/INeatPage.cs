using System.Windows.Media;

namespace Lantedor.AccessControl.Module.Pages.Neat
{
  /// <summary>
  /// Represents an entity that has a accent color.
  /// </summary>
  public interface INeatPage
  {
    /// <summary>
    /// Gets the brush used to represent the page's accent color in the UI.
    /// Must be a unique shared resource.
    /// </summary>
    /// <value>The accent color brush.</value>
    Brush AccentColorBrush { get; }
  }
}
