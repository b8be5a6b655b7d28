#region

using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Lantedor.Epsilon.ModuleAccessControl.Dialogs;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.Reporting;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Reporting;
using Lantedor.Windows.Controls;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;

#endregion

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Visitor.Management
{

    /// <summary>
    /// Presenter for visitor management page
    /// </summary>
    public class VisitorManagementPresenter : EntityPagePresenter
    {

        /// <summary>
        /// Return card command
        /// </summary>
        public static RoutedCommand ReturnCardCommand
        {
            get;
            private set;
        }


        static VisitorManagementPresenter()
        {
            // The command name contains a trailing space, and the owner type is
            // EntityPagePresenter rather than this class.
            ReturnCardCommand = new RoutedCommand("ReturnCardCommand ", typeof(EntityPagePresenter));
        }

        #region Accessors

        /// <summary>
        /// Indicates whether or not the create entity command can be executed
        /// </summary>
        public override bool CanCreateEntity
        {
            get
            {
                if (Workspace == null)
                {
                    return false;
                }
                return Workspace.Privileges.HasPrivilege(Privilege.CheckInVisitors);
            }
        }

        /// <summary>
        /// Indicates whether or not the delete entity command can be executed
        /// </summary>
        public override bool CanDeleteEntity
        {
            get
            {
                if (Workspace == null)
                {
                    return false;
                }

                // An empty selection cannot be deleted. Otherwise every selected cardholder must
                // carry the check-out privilege and be deletable. The first failure stops the
                // loop.
                if (SelectedEntities.Count > 0)
                {
                    bool canDelete = true;
                    foreach (var selectedEntity in SelectedEntities)
                    {
                        if (!Workspace.Privileges.HasPrivilege(selectedEntity, Privilege.CheckOutVisitors))
                        {
                            canDelete = false;
                            break;
                        }

                        var cardholder = Workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(selectedEntity);
                        if (cardholder == null || !cardholder.IsDeletable)
                        {
                            canDelete = false;
                            break;
                        }
                    }
                    return canDelete;
                }
                return false;
            }
        }

        /// <summary>
        /// Indicates whether or not the modify entity command can be executed
        /// </summary>
        public override bool CanModifyEntity
        {
            get
            {
                if (Workspace == null)
                {
                    return false;
                }
                // Modify is offered only for exactly one selected visitor with the modify
                // privilege.
                return SelectedEntities.Count == 1 && Workspace.Privileges.HasPrivilege(SelectedEntities[0], Privilege.ModifyVisitors);
            }
        }


        /// <summary>
        /// Indicates whether or not the return card command can be executed
        /// </summary>
        public virtual bool CanReturnCard
        {
            get
            {
                // Returning a card needs at least one row in the current report result, although
                // the dialog itself is opened with only the workspace.
                return Workspace != null && Report != null && Report.Result.Count > 0;
            }
        }

        /// <summary>
        /// Entity type this page inspector is working with
        /// </summary>
        public override EntityType EntityType
        {
            get
            {
                return EntityType.Cardholder;
            }
        }


        /// <summary>
        /// Field to be used when quering the database for a specifc entity
        /// </summary>
        public override string KeyField
        {
            get
            {
                return "CardholderGuid";
            }
        }


        /// <summary>
        /// Field on which to search on
        /// </summary>
        public override string SearchField
        {
            get
            {
                return "[CardholderLastName]";
            }
        }

        /// <summary>
        /// Access status field
        /// </summary>
        public override string AccessStatusField
        {
            get
            {
                return "CardholderAccessStatus";
            }
        }

        #endregion


        #region Commands

        /// <summary>
        /// Called when the delete command is invoked
        /// </summary>
        public override void OnDeleteEntity()
        {

            string message = string.Empty;

            // One selected entity gets a message with its name, and several get a count. With none
            // selected, the prompt shows an empty message.
            if (SelectedEntities.Count > 1)
            {
                message = String.Format(TLanguage.GetString(4782), SelectedEntities.Count);
            }
            else if (SelectedEntities.Count == 1)
            {
                var entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(SelectedEntities[0]);
                // The entity lookup is not null-checked, so a selection that no longer resolves
                // throws here.
                message = String.Format(TLanguage.GetString(4783), entity.Name);
            }


            if (EmoMessageBox.Show(message, string.Empty, TLanguage.GetString(4126), TLanguage.GetString(18),
                                   EmoMessageBoxImage.Question,
                                   EmoMessageBoxInput.YesNo).Input == EmoMessageBoxInput.Yes)
            {

                foreach (Guid selectedEntity in SelectedEntities)
                {
                    IBOCardholder cardholder = Workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(selectedEntity);

                    // Caution: Never delete entities that are imported from external systems!
                    if (cardholder != null && !cardholder.IsImportedFromExternalSystem)
                    {
                        Workspace.Proxy.EntityManager.RemoveEntity(selectedEntity);
                    }
                }

                // All removals are committed together. On failure the whole batch is rolled back
                // and the list is left unchanged.
                if (Workspace.Proxy.EntityManager.UpdateDS())
                {
                    // All selected rows leave the list after a successful commit, including the
                    // skipped imported ones.
                    RemoveEntities(SelectedEntities);
                }
                else
                {
                    Workspace.Proxy.EntityManager.Rollback();
                }
            }
        }

        /// <summary>
        /// Called when the modify command is invoked
        /// </summary>
        public override void OnModifyEntity(Guid entity = new Guid())
        {
            // Find one cardholder in the selection
            if (entity == Guid.Empty && SelectedEntities.Count > 0)
            {
                entity = SelectedEntities[0];
            }

            if (entity != Guid.Empty)
            {

                var visitorList = new System.Collections.Generic.List<Guid>();

                // Every row of the current result is passed to the editor as the list it can move
                // through. A result of any other type gives an empty list.
                var proxyReportBase = Report.Result as ProxyReportResult;
                if (proxyReportBase != null)
                {
                    foreach (var row in proxyReportBase.Data.AsEnumerable())
                    {
                        var visitorGuid = (Guid)row[@"CardholderGuid"];
                        visitorList.Add(visitorGuid);
                    }
                }
   
                GoToCreationView(entity, visitorList);
            }
        }

        /// <summary>
        /// Occurs when the page is querying for data
        /// </summary>
        /// <param name="sender">Object that triggered the event</param>
        /// <param name="e">Event arguments</param>
        protected override void OnReportQuerying(object sender, EventArgs e)
        {
            if (Report != null)
            {
                var query = Report.ReportQuery as CardholderPageQuery;
                if (query != null)
                {
                    // Text search takes priority over the single-entity filter. The filter is
                    // applied only when the search text is empty.
                    query.MaxResultsCount = CurrentMaximumResultCount;

                    if (!String.IsNullOrEmpty(SearchText))
                    {
                        query.FullName = SearchText;
                        // Names are matched from the start, so "Sm" finds "Smith" but not
                        // "Goldsmith".
                        query.FullNameSearchMode = StringSearchMode.BeginsWith;
                    }
                    //Use the EntityGuidFilter to only query one entity
                    else if (EntityGuidFilter != Guid.Empty)
                    {
                        query.EntityGuids = new System.Collections.Generic.List<Guid> { EntityGuidFilter };
                    }

                }
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Initializes the workspace
        /// </summary>
        /// <param name="workspace">The parent workspace</param>
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);
            // The commands are registered after base initialization, because CanReturnCard reads
            // Workspace.
            RegisterCommands();
        }

        #endregion

        public void OnReturnCard()
        {
            if (Workspace == null)
            {
                return;
            }

            // The dialog is modal and owned by the active monitor's window. It is disposed as soon
            // as it closes.
            using (var dlg = new ReturnCardDlg(Workspace))
            {
                dlg.Owner = Workspace.ActiveMonitor.Window;
                dlg.ShowDialog();
            }
        }



        /// <summary>
        /// Binds the basic keyboardShortcuts and routed commands for this presenter
        /// </summary>
        private void RegisterCommands()
        {
            RegisterCommand(ReturnCardCommand, param => CanReturnCard, param =>
            {
                OnReturnCard();
            });
        }
    }
}
