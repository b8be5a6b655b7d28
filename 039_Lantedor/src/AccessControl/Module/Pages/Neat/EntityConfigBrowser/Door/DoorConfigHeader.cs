/*
 * Builds the header row for one door in the entity configuration browser, with door-specific
 * columns and actions. The constructor lays out the grid columns. OnLoaded captures the DoorItem
 * from the DataContext once, records its workspace and starts the item's first load. Button
 * handlers then open a diagnostic dialog, show the command menu, switch the door's
 * unlock-for-maintenance behavior on or off and save it through the workspace's entity manager, or
 * delete the door. Every handler uses DoorItem or Workspace, which stay null until OnLoaded finds
 * a DoorItem.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lantedor.AccessControl.Windows.Controls.Doors;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Platform.Windows.Controls.Diagnostics;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;


namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser.Door
{
  public partial class DoorConfigHeader : UserControl
  {
    /// <summary>
    /// Rebuilt on every read so each header gets its own ColumnDefinition objects. The Status
    /// column names RunningState, matching the DoorItem property of that name.
    /// </summary>
    public static List<EntityConfigColumn> Columns =>
      new List<EntityConfigColumn>
      {
        new EntityConfigColumn("Door", nameof (Name),
          new ColumnDefinition
            {Width = new GridLength(1.0, GridUnitType.Star), MinWidth = 250.0}),
        new EntityConfigColumn("Access method", "",
          new ColumnDefinition
            {Width = new GridLength(1.0, GridUnitType.Star), MinWidth = 250.0}),
        new EntityConfigColumn("Unit association", "",
          new ColumnDefinition
            {Width = new GridLength(1.0, GridUnitType.Star), MinWidth = 250.0}),
        new EntityConfigColumn("Status", "RunningState",
          new ColumnDefinition {Width = new GridLength(100.0)}),
        new EntityConfigColumn("", "",
          new ColumnDefinition {Width = new GridLength(25.0)})
      };

    public DoorItem DoorItem { get; private set; }

    public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

    public DoorConfigHeader()
    {
      InitializeComponent();
      InitializeColumns();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Loaded can fire more than once; the first captured item is kept, and Update is not
      // requested again.
      if (this.DoorItem != null)
        return;
      this.DoorItem = DataContext as DoorItem;
      if (this.DoorItem == null)
        return;
      Workspace = this.DoorItem.Workspace;
      this.DoorItem.Update();
    }

    private void OnButtonDiagnoseClick(object sender, RoutedEventArgs e)
    {
      // The diagnostic is tied to this control's Dispatcher, and the dialog is disposed as soon as
      // ShowDialog returns.
      var entityDiagnostic = new EntityDiagnostic();
      entityDiagnostic.Initialize(Workspace, DoorItem.Entity, Dispatcher);
      using (var diagnosticDialog = entityDiagnostic.CreateDiagnosticDialogView())
        diagnosticDialog.ShowDialog();
    }

    private void OnButtonCommandsClick(object sender, RoutedEventArgs e)
    {
      m_menuCommands.PlacementTarget = sender as UIElement;
      m_menuCommands.Placement = PlacementMode.Top;
      m_menuCommands.IsOpen = true;
    }

    private void OnMenuCommandsOpened(object sender, RoutedEventArgs e)
    {
      DoorItem.RefreshCommands();
      DoorItem.RefreshCanDelete();
    }


    private void OnButtonUnlockForMaintenanceClick(object sender, RoutedEventArgs e)
    {
      if (!(DoorItem.Entity is IBODoor entity))
        return;
      // The order is fixed: read the behavior, activate it, hand it back with UpdateBehavior, and
      // only then persist with SafeUpdateDS.
      var behavior = entity.GetBehavior(BehaviorType.UnlockForMaintenance);
      behavior.Active = true;
      entity.UpdateBehavior(behavior);
      // An incident report is requested only when the save succeeds and the system configuration
      // requires one for door overrides; a failed save or a disabled setting ends the handler
      // here.
      if (!Workspace.Proxy.EntityManager.SafeUpdateDS() ||
          !Workspace.Proxy.EntityManager.SystemConfiguration.ForceIncidentToOverrideDoor)
        return;
      DoorHelper.ForceUserToWriteIndicentReport(Workspace,
        EventType.CustomDoorUnlockedForMaintenanceInitiatedByUser, new List<Guid> {DoorItem.Guid});
    }

    /// <summary>
    /// Clears the same behavior that the unlock handler sets; here the SafeUpdateDS result is
    /// ignored and no incident report is requested.
    /// </summary>
    private void OnButtonCancelOverrideClick(object sender, RoutedEventArgs e)
    {
      if (!(DoorItem.Entity is IBODoor entity))
        return;
      var behavior = entity.GetBehavior(BehaviorType.UnlockForMaintenance);
      behavior.Active = false;
      entity.UpdateBehavior(behavior);
      Workspace.Proxy.EntityManager.SafeUpdateDS();
    }

    private void OnButtonDeleteClick(object sender, RoutedEventArgs e)
    {
      // The single door item is wrapped in a list because the shared deleter takes a batch.
      DoorItem.EntityDeleter.DeleteEntities(new List<EntityItem> {DoorItem}, false);
    }

    private void InitializeColumns()
    {
      // Runs from the constructor after InitializeComponent, because m_mainGrid exists only once
      // the markup has been loaded.
      foreach (var column in Columns)
        m_mainGrid.ColumnDefinitions.Add(column.Definition);
    }
  }
}
