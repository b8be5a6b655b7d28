using System;

using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Plugins;
using Lantedor.Workspace;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
  /// <summary>
  /// Analog monitor viewer builder
  /// </summary>
  public sealed class AnalogMonitorViewerBuilder : TileViewerBuilder
  {
    /// <summary>
    /// Gets the name of the view to build
    /// </summary>
    public override string Name
    {
      get
      {
        return "Analog monitor viewer";
      }
    }

    /// <summary>
    /// Gets the unique id of this view
    /// </summary>
    public override Guid UniqueId
    {
      get
      {
        // Fixed id identifying this builder; changing it makes it a different view to anything
        // keyed on the old id.
        return new Guid("{E27CADF1-D587-4D98-8DA3-A7DD75EC3A8C}");
      }
    }

    /// <summary>
    /// Create the tile viewer view
    /// </summary>
    public override ITileViewerView CreateView()
    {
      AnalogMonitorViewer view = new AnalogMonitorViewer();
      // The view must be initialized with the workspace before it is handed back to the caller.
      view.Initialize(Workspace);
      return view;
    }

    public override bool IsSupported(ITilePluginContext context)
    {
      // Only tiles whose content group is an analog monitor use this viewer; a null context
      // throws.
      return context.ContentGroup is IAnalogMonitorContent;
    }
  }
}
