namespace Lantedor.Epsilon.ModuleIntrusionDetection.Components.TileWidgets
{
  using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
  using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
  using Lantedor.Synergis.Common.Interfaces.Tiles;
  using Lantedor.Synergis.Tiles.Plugins.Dashboard;
  using Lantedor.Sentinel.Resources;
  using System;

  /// <summary>
  /// Represents an intrusion area tile widget builder.
  /// </summary>
  public sealed class IntrusionAreaWidgetBuilder : TileWidgetBuilder
  {
    /// <summary>
    /// Gets the widget header.
    /// </summary>
    public override string Header
    {
      get { return TLanguage.GetString(5314); }
    }

    /// <summary>
    /// Gets the widget name.
    /// </summary>
    public override string Name
    {
      // This name is a fixed string and is not localized, unlike Header.
      get { return "Intrusion area widget"; }
    }

    /// <summary>
    /// Gets the loadings priority of the widget.
    /// </summary>
    public override int Priority
    {
      get { return 9; }
    }

    /// <summary>
    /// Gets the widget unique identifier.
    /// </summary>
    public override Guid UniqueId
    {
      // Fixed identifier that the dashboard uses to persist the widget. Changing it orphans saved
      // tiles.
      get { return new Guid("{9876825D-E910-43A8-8EDC-D158A37DB4B2}"); }
    }

    /// <summary>
    /// Creates the view implementation for the widget.
    /// </summary>
    /// <returns>The widget view instance.</returns>
    public override IDashboardViewerView CreateView()
    {
      var widget = new IntrusionAreaWidget();
      widget.Initialize(Workspace);
      return widget;
    }

    /// <summary>
    /// Checks if the widget content is supported.
    /// </summary>
    /// <param name="context">The tile context.</param>
    /// <returns>True if the content is supported; otherwise, false.</returns>
    public override bool IsSupported(ITilePluginContext context)
    {
      // The widget is offered only for tiles whose content resolves to an intrusion area.
      return GetIntrusionArea(Proxy, context.ContentGroup) != null;
    }

    /// <summary>
    /// Gets the intrusion area.
    /// </summary>
    /// <param name="proxy">The active datastore proxy.</param>
    /// <param name="content">The tile content.</param>
    /// <returns>The Intrusion Area entity.</returns>
    internal static IBOIntrusionArea GetIntrusionArea(IDatastoreProxy proxy, ITileContentGroup content)
    {
      IBOIntrusionArea entity = null;

      if (content != null)
      {
        // The explicit "IntrusionAreaGuid" value is tried first. The tile source is used as a
        // fallback only when that lookup fails. A null content yields null.
        var guid = content.GetValueOrDefault<Guid>("IntrusionAreaGuid");
        entity = proxy.EntityManager.GetEntity<IBOIntrusionArea>(guid);

        if (entity == null && content is ISourceContent)
        {
          guid = ((ISourceContent)content).Source;
          entity = proxy.EntityManager.GetEntity<IBOIntrusionArea>(guid);
        }
      }

      return entity;
    }
  }
}
