/*
 * Code-behind for an area properties page that wires add, delete and go-to commands between a list
 * of access members, its presenter and a second members control, m_members. Adding opens an entity
 * browser limited to the presenter's entity types, excludes members already listed, prefers the
 * Door type when it is selectable, and hands the chosen entities to the presenter before
 * refreshing. Initialize captures the presenter, initializes m_members with the workspace, takes
 * the default view of the list and prepares the icon converter. When the presenter's entity
 * changes, its guid is passed on to m_members.Area.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Lantedor.Epsilon.ModuleConfigTool;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Workspace;

namespace Lantedor.Epsilon.ModuleConfigTool.Configurations
{
    /// <summary>
    /// Interaction logic for AreaPropertiesPage.xaml
    /// </summary>
    public partial class AreaPropertiesPage : ConfigurationSubPageView<AreaPropertiesPagePresenter>
    {
        private AreaPropertiesPagePresenter m_presenter;
        /// <summary>
        /// Default view over the list's ItemsSource, set in Initialize; used to exclude listed
        /// members and to refresh the list.
        /// </summary>
        private ICollectionView m_memberCollectionView;

        public AreaPropertiesPage()
        {
            InitializeComponent();
        }

        private void OnCommandAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Does nothing before Initialize has set the presenter. The page refreshes only when the
        /// dialog returns true with at least one entity selected.
        /// </summary>
        private void OnCommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_presenter != null) {
                using (var dlg = new EntityBrowserDlg()) {
                    dlg.Initialize(Workspace);
                    dlg.AllowSynchronizedEntities = true;
                    var lstEntityBrowserType = new List<EntityType>(m_presenter.FilterEntityTypes);
                    dlg.EntityTypes.AddRange(lstEntityBrowserType);
                    foreach (EntityType type in lstEntityBrowserType) {
                        dlg.SelectableEntityTypes.Add(type);
                    }

                    if (m_memberCollectionView != null) {
                        // Already listed members are excluded so the same entity cannot be chosen
                        // twice.
                        var lstGuidEntity = new List<Guid>(m_memberCollectionView.OfType<AreaPropertiesPagePresenter.AccessMember>().Select((member) => member.AccesMemberEntityItem.Guid));
                        dlg.ExcludedEntities.AddRange(lstGuidEntity);
                    }

                    if (dlg.SelectableEntityTypes.Contains(EntityType.Door)) {
                        dlg.DefaultEntityType = EntityType.Door;
                    }

                    bool? bResult = dlg.ShowDialog();
                    if (bResult.HasValue) {
                        if (bResult.Value) {
                            if (dlg.SelectedEntities.Count > 0) {
                                m_presenter.AddAreaMembers(dlg.SelectedEntities);
                                Refresh();
                            }
                        }
                    }
                }
            }
        }

        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete needs a loaded page and at least one selected row.
            e.CanExecute = IsLoaded && m_lstView.SelectedItems.Count > 0;
        }

        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var lstGuidEntity = GetSelectedAccessMembersEntityItemGuids();
            if (lstGuidEntity.Count > 0) {
                m_presenter.RemoveAccessMembers(lstGuidEntity);
                Refresh();
            }
        }

        private void OnCommandGoToPageCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Go-to needs exactly one selected row, which the handler checks again.
            e.CanExecute = IsLoaded && m_lstView.SelectedItems.Count == 1;
        }

        private void OnCommandGoToPageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var lstGuidEntity = GetSelectedAccessMembersEntityItemGuids();
            if (lstGuidEntity.Count == 1) {
                // The entity is shown only if the workspace provides a configuration service.
                var configurationService = Presenter.Workspace.Services.Get<IConfigurationService>();
                if (configurationService != null) {
                    configurationService.DisplayEntity(lstGuidEntity[0]);
                }
            }
        }

        /// <summary>
        /// A member change is reported as a configuration change, then the page redraws.
        /// </summary>
        private void OnMembersModified(object sender, EventArgs e)
        {
            Presenter.FireConfigurationChanged();
            Refresh();
        }

        private void OnPresenterEntityChanged(object sender, EventArgs e)
        {
            m_members.Area = Presenter.EntityGuid;
        }

        /// <summary>
        /// Refreshes the member view, then m_members, then resizes the columns of both lists.
        /// </summary>
        public void Refresh()
        {
            if (m_memberCollectionView != null) {
                m_memberCollectionView.Refresh();
            }

            m_members.Refresh();
            m_members.UpdatePerimetersColumnsSize();
            UpdateAccessMembersColumnsSize();
        }

        /// <summary>
        /// A column that already has NaN width does not change when given NaN again, so it is first
        /// pinned to its actual width; setting NaN afterwards makes the column auto-size to its
        /// current content.
        /// </summary>
        public void UpdateAccessMembersColumnsSize()
        {
            if (m_accessMembersGridView != null) {
                foreach (GridViewColumn column in m_accessMembersGridView.Columns) {
                    if (double.IsNaN(column.Width)) {
                        column.Width = column.ActualWidth;
                    }

                    column.Width = double.NaN;
                }
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_presenter = Presenter;
            m_members.Initialize(Workspace);
            // Taken from the list's ItemsSource, so the list must already have its source when
            // Initialize runs.
            m_memberCollectionView = CollectionViewSource.GetDefaultView(m_lstView.ItemsSource);
            InitializeConverters();
        }

        /// <summary>
        /// The presenter's EntityChanged is tied to the base subscription cycle, so it is attached
        /// and detached with the presenter.
        /// </summary>
        protected override void SubscribePresenter()
        {
            base.SubscribePresenter();
            if (Presenter != null) {
                Presenter.EntityChanged += OnPresenterEntityChanged;
            }
        }

        protected override void UnsubscribePresenter()
        {
            base.UnsubscribePresenter();
            if (Presenter != null) {
                Presenter.EntityChanged -= OnPresenterEntityChanged;
            }
        }

        /// <summary>
        /// Returns an empty list when nothing is selected; rows that are not access members are
        /// skipped.
        /// </summary>
        private List<Guid> GetSelectedAccessMembersEntityItemGuids()
        {
            if (m_lstView.SelectedItems.Count > 0) {
                return new List<Guid>(m_lstView.SelectedItems.OfType<AreaPropertiesPagePresenter.AccessMember>().Select((member) => member.AccesMemberEntityItem.Guid));
            }

            return new List<Guid>();
        }

        /// <summary>
        /// Only a converter of type WorkspaceConverter under this key is given the workspace.
        /// </summary>
        private void InitializeConverters()
        {
            if (Resources["EntityToIconConverter"] is WorkspaceConverter workspaceConverter) {
                workspaceConverter.Initialize(Workspace);
            }
        }

        /// <summary>
        /// m_members is disposed and cleared only on explicit disposal, before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (m_members != null) {
                    m_members.Dispose();
                    m_members = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
