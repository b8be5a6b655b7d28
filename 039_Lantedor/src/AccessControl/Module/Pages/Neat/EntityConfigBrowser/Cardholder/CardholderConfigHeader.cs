/*
 * Builds the header row for one cardholder in the entity configuration browser. A static column
 * list sizes the grid, the DataContext supplies the CardholderItem when the control loads, and
 * button handlers act on that item's entity. The constructor adds the columns before any data is
 * bound. OnLoaded then captures the item and its workspace once and asks the item to update. The
 * menu, status and delete handlers all read CardholderItem, so they depend on OnLoaded having
 * found a CardholderItem in the DataContext.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser.Cardholder
{
  public partial class CardholderConfigHeader : UserControl
  {
    /// <summary>
    /// Each read builds a fresh list with new ColumnDefinition objects, so every header instance
    /// gets its own definitions, since a WPF ColumnDefinition can belong to only one grid. The
    /// three star columns split the spare width equally with a 250 pixel floor each, followed by
    /// fixed 100 and 25 pixel columns.
    /// </summary>
    public static List<EntityConfigColumn> Columns =>
      new List<EntityConfigColumn>
      {
        new EntityConfigColumn(nameof (Name), nameof (Name),
          new ColumnDefinition
            {Width = new GridLength(1.0, GridUnitType.Star), MinWidth = 250.0}),
        new EntityConfigColumn("Credential", "",
          new ColumnDefinition
            {Width = new GridLength(1.0, GridUnitType.Star), MinWidth = 250.0}),
        new EntityConfigColumn("Group", "",
          new ColumnDefinition
            {Width = new GridLength(1.0, GridUnitType.Star), MinWidth = 250.0}),
        new EntityConfigColumn("Status", "Status",
          new ColumnDefinition {Width = new GridLength(100.0)}),
        new EntityConfigColumn("", "",
          new ColumnDefinition {Width = new GridLength(25.0)})
      };

    public CardholderItem CardholderItem { get; private set; }

    public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

    public CardholderConfigHeader()
    {
      InitializeComponent();
      InitializeColumns();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Loaded can fire again when the control re-enters the visual tree; returning early keeps
      // the first captured item and avoids a second Update call.
      if (CardholderItem != null)
        return;
      CardholderItem = DataContext as CardholderItem;
      if (CardholderItem == null)
        return;
      Workspace = CardholderItem.Workspace;
      CardholderItem.Update();
    }

    private void OnButtonCommandsClick(object sender, RoutedEventArgs e)
    {
      // Anchors the popup to the clicked button and opens it above it.
      m_menuCommands.PlacementTarget = sender as UIElement;
      m_menuCommands.Placement = PlacementMode.Top;
      m_menuCommands.IsOpen = true;
    }

    private void OnMenuCommandsOpened(object sender, RoutedEventArgs e)
    {
      // The command list and delete permission are refreshed each time the menu opens, so its
      // entries match the item's current state.
      CardholderItem.RefreshCommands();
      CardholderItem.RefreshCanDelete();
    }

    private void OnButtonSetActiveClick(object sender, RoutedEventArgs e)
    {
      // Entities that are not IBOCardholder are left untouched; the status is only set on the
      // entity object, with no save call in this handler.
      if (!(CardholderItem.Entity is IBOCardholder entity))
        return;
      entity.AccessStatus = AccessStatus.Active;
    }

    private void OnButtonSetInactiveClick(object sender, RoutedEventArgs e)
    {
      if (!(CardholderItem.Entity is IBOCardholder entity))
        return;
      entity.AccessStatus = AccessStatus.Inactive;
    }

    private void OnButtonDeleteClick(object sender, RoutedEventArgs e)
    {
      // The single item is wrapped in a list because the shared deleter takes a batch.
      CardholderItem.EntityDeleter.DeleteEntities(new List<EntityItem> {CardholderItem}, false);
    }

    private void InitializeColumns()
    {
      // Called from the constructor after InitializeComponent, because m_mainGrid exists only once
      // the markup has been loaded.
      foreach (var column in Columns)
        m_mainGrid.ColumnDefinitions.Add(column.Definition);
    }
  }
}
