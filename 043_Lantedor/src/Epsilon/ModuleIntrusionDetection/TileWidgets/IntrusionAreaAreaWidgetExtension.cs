namespace Lantedor.Epsilon.ModuleIntrusionDetection.TileWidgets
{
  using Lantedor.Epsilon.Common.Interfaces.Commands;
  using Lantedor.Epsilon.Common.Interfaces.Workspace;
  using Lantedor.Synergis.Common.Interfaces.Area;
  using System;
  using System.Windows;

  /// <summary>
  /// Represents the intrusion area commands widget extension of an area tile.
  /// </summary>
  public sealed class IntrusionAreaAreaWidgetExtension : IAreaWidgetExtension
  {
    private IntrusionAreaAreaWidgetExtensionView m_view;
    private IWorkspace m_workspace;

    /// <summary>
    /// Gets the widget identifier.
    /// </summary>
    public Guid Id
    {
      // Fixed identifier. Changing it makes the host treat this as a different widget extension.
      get { return new Guid("{CA77059B-C486-49E9-9845-5D95C142B7AD}"); }
    }

    /// <summary>
    /// Gets the widget loadings priority.
    /// </summary>
    public int Priority
    {
      get { return 40; }
    }

    /// <summary>
    /// Gets the widget view element.
    /// </summary>
    public UIElement View
    {
      get
      {
        // The view is built lazily on first access and then reused. It uses the workspace stored
        // by Initialize, so Initialize must run before View is read.
        if (m_view == null)
        {
          m_view = new IntrusionAreaAreaWidgetExtensionView();
          m_view.Initialize(m_workspace);
        }

        return m_view;
      }
    }

    /// <summary>
    /// Method called by Workspace to initialize a handle to the application workspace.
    /// </summary>
    /// <param name="workspace">The handle to the configuration application workspace.</param>
    public void Initialize(IWorkspace workspace)
    {
      m_workspace = workspace;
      // Tile menu commands are added only if the host defines a "Tile" menu. The view's menu items
      // bind to the same four commands.
      var menu = workspace.CommandManager.Menus["Tile"];
      if (menu != null)
      {
        menu.AddCommand("Area", WorkspaceCommands.IntrusionAreaDisarmRecursive);
        menu.AddCommand("Area", WorkspaceCommands.IntrusionAreaPerimeterArmRecursive);
        menu.AddCommand("Area", WorkspaceCommands.IntrusionAreaMasterArmRecursive);
        menu.AddCommand("Area", WorkspaceCommands.IntrusionAreaTriggerAlarmRecursive);
      }
    }
  }
}
