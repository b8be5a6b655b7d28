/*
 * Lists pending card requests (credentials whose access status is RequestToCard) and lets the user
 * cancel, edit, assign cards to, or print them. Initialize drives the loading. It prepares the
 * time converters and starts an asynchronous credential query. That query's callback starts a
 * second query for the owning cardholders, and the second callback rebuilds the rows on the
 * dispatcher. Rows live in m_credentialItems, with m_credentialGuids holding the loaded credential
 * ids alongside; proxy removal and invalidation events later prune or refresh them. Badge printers
 * are loaded into m_printerItems by priority, and picking one from the print menu opens a print
 * dialog for the selected rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.AccessControl.Interfaces.Components;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Common.Utilities;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Components;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Interaction logic for CardRequestsDlg.xaml
    /// </summary>
    public partial class CardRequestsDlg : Lantedor.Platform.Windows.Controls.WorkspaceWindow
    {
        #region Constructor

        public CardRequestsDlg()
        {
            InitializeComponent();
            // A ContextMenu sits outside the window's visual tree, so it does not inherit the
            // window's name scope; giving it the window's scope lets names used inside the menu
            // resolve against the window's named elements.
            NameScope.SetNameScope(m_printingContextMenu, NameScope.GetNameScope(this));
        }

        #endregion

        #region Dependency properties

        #region HasPrinterItems

        /// <summary>
        /// HasPrinterItems Dependency Property
        /// </summary>
        public static readonly DependencyProperty HasPrinterItemsProperty =
            DependencyProperty.Register("HasPrinterItems", typeof(bool), typeof(CardRequestsDlg));

        /// <summary>
        /// Gets or sets the HasPrinterItems property.  This dependency property 
        /// indicates if there's one or more credential encoders.
        /// </summary>
        public bool HasPrinterItems
        {
            get { return (bool)GetValue(HasPrinterItemsProperty); }
            set { SetValue(HasPrinterItemsProperty, value); }
        }

        #endregion

        #region IsFetching

        /// <summary>
        /// IsFetching Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsFetchingProperty =
            DependencyProperty.Register("IsFetching", typeof(bool), typeof(CardRequestsDlg), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the IsFetching property.  This dependency property 
        /// indicates if the data is being retrieved, mainly cardholder portraits.
        /// </summary>
        public bool IsFetching
        {
            get { return (bool)GetValue(IsFetchingProperty); }
            set { SetValue(IsFetchingProperty, value); }
        }

        #endregion

        #region PrintEncodersMenu

        /// <summary>
        /// PrintEncodersMenu Dependency Property
        /// </summary>
        public static readonly new DependencyProperty PrintEncodersMenuProperty =
            DependencyProperty.Register("PrintEncodersMenu", typeof(ContextMenu), typeof(CardRequestsDlg), new PropertyMetadata(null));

        #endregion

        #endregion

        #region Overrides

        /// <summary>
        /// Subscribes to the proxy events.
        /// </summary>
        protected override void SubscribeProxy()
        {
            // Handlers are attached here and detached as the same pair in UnsubscribeProxy; the
            // proxy's event lists hold references to this window, so a missing detach would keep
            // the window reachable and its handlers firing.
            Proxy.EntityManager.EntityRemoved += OnEntityRemoved;
            Proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
            base.SubscribeProxy();
        }

        /// <summary>
        /// Unsubscribes to the proxy events.
        /// </summary>
        protected override void UnsubscribeProxy()
        {
            // Must mirror SubscribeProxy exactly; removing a handler that was never added does
            // nothing for .NET events.
            Proxy.EntityManager.EntityRemoved -= OnEntityRemoved;
            Proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
            base.UnsubscribeProxy();
        }

        #endregion

        #region Public methods        

        /// <summary>
        /// Initializes the window with the specified workspace.
        /// </summary>
        /// <param name="workspace">The current workspace.</param>
        public override void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            // The following steps read Workspace and its services, so the base call that takes the
            // workspace goes first, and the converters get their time zone service before any row
            // can be bound.
            base.Initialize(workspace);
            InitializeResources();
            RetrieveCredentialsRequests();
            InitializeCredentialEncoders();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Completion callback of the cardholder query started by OnCredentialsRetrieved;
        /// AsyncState carries the credential ids that passed the first filter. Rows are rebuilt
        /// only when the query succeeds, and on the dispatcher thread because the collections feed
        /// the bound list view. A credential becomes a row only if both it and its cardholder
        /// resolve from the entity manager at that moment; for example, three ids where one
        /// cardholder did not load give two rows.
        /// </summary>
        private void OnCardholdersRetrieved(IAsyncResult ar)
        {
            WFEntityQueryResult query = Proxy.EntityManager.EndEntityQuery(ar);
            IList<Guid> credentials = (IList<Guid>)ar.AsyncState;

            if (query != null && query.Successful)
            {
                var action = new Action(
                    delegate
                    {
                        // Clearing first makes the rebuild a full replacement, so a repeated fetch
                        // never duplicates rows.
                        m_credentialItems.Clear();
                        m_credentialGuids.Clear();

                        foreach (Guid credentialGuid in credentials)
                        {
                            IBOCredential credential = Proxy.EntityManager.GetEntity<IBOCredential>(credentialGuid);
                            if (credential != null)
                            {
                                IBOCardholder cardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(credential.Cardholder);
                                if (cardholder != null)
                                {
                                    m_credentialGuids.Add(credentialGuid);
                                    m_credentialItems.Add(new CredentialRequestItem(Proxy, cardholder.EntityGuid, credentialGuid));
                                }
                            }
                        }
                        IsFetching = false;
                    });
                Dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Callback of the RequestToCard credential query. A missing, failed or empty result only
        /// ends the busy state. Otherwise, each returned credential that resolves and has a
        /// cardholder is kept, and all those cardholders are requested with the Valid flag in one
        /// batched query. Credentials whose cardholder is Guid.Empty are dropped here and never
        /// become rows.
        /// </summary>
        private void OnCredentialsRetrieved(IAsyncResult ar)
        {
            WFEntityQueryResult query = Proxy.EntityManager.EndEntityQuery(ar);
            if (query == null || !query.Successful || query.Results.Count == 0)
            {
                // notify UI to update
                var action = new Action(
                    delegate
                    {
                        IsFetching = false;
                    });
                Dispatcher.BeginInvoke(action);
            }
            else // query succeeded
            {
                // Passed as AsyncState so that OnCardholdersRetrieved works on exactly the
                // filtered ids, in the order they were returned.
                IList<Guid> credentials = new List<Guid>();
                EntityGuidQuery cardholderQuery = new EntityGuidQuery();

                foreach (Guid credentialGuid in query.Results)
                {
                    var credential = Proxy.EntityManager.GetEntity<IBOCredential>(credentialGuid);
                    if ((credential != null) && credential.Cardholder != Guid.Empty)
                    {
                        credentials.Add(credentialGuid);
                        cardholderQuery.AddQuery(credential.Cardholder, EntityType.Cardholder, ValidFlags.Valid);
                    }
                }
                // third step
                Proxy.EntityManager.BeginEntityQuery(cardholderQuery, OnCardholdersRetrieved, credentials);
            }
        }

        #region Delete command

        /// <summary>
        /// Delete works on any non-empty selection; setting Handled stops the query from routing
        /// further up.
        /// </summary>
        private void OnRequestDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_lvRequests.SelectedItems != null && m_lvRequests.SelectedItems.Count > 0;
            e.Handled = true;
        }

        /// <summary>
        /// Only confirmation with the first button proceeds. Each selected row whose credential
        /// still resolves has its request cancelled, and the datastore is written once at the end.
        /// Rows are not removed here; the list changes only through the entity events or a new
        /// fetch.
        /// </summary>
        private void OnRequestDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (EmoMessageBox.Show(TLanguage.GetString(8571), TLanguage.GetString(8900)
                                                                        , TLanguage.GetString(1420), TLanguage.GetString(18), EmoMessageBoxImage.Question
                                                                        , EmoMessageBoxInput.Button1).Input == EmoMessageBoxInput.Button1)
            {
                bool atLeastOneRequest = false;
                foreach (CredentialRequestItem item in m_lvRequests.SelectedItems)
                {
                    var credential = Proxy.EntityManager.GetEntity<IBOCredential>(item.CredentialGuid);
                    if (credential != null)
                    {
                        atLeastOneRequest = true;
                        credential.CancelCredentialRequest();
                    }
                }

                // Skips the write when none of the selected credentials could be resolved, for
                // example when all were deleted in the meantime.
                if (atLeastOneRequest)
                {
                    Proxy.EntityManager.UpdateDS();
                }
            }
        }

        #endregion

        #region Modify command

        /// <summary>
        /// Exactly one selected row is required, which is what lets OnRequestModifyExecuted read
        /// SelectedItems[0] without checking the count.
        /// </summary>
        private void OnRequestModifyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_lvRequests.SelectedItems != null && m_lvRequests.SelectedItems.Count == 1;
            e.Handled = true;
        }

        private void OnRequestModifyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            CredentialRequestItem requestItem = m_lvRequests.SelectedItems[0] as CredentialRequestItem;
            if (requestItem == null)
            {
                return;
            }

            // The request dialog is modal and disposed once it closes; nothing here refreshes the
            // row, so any change reaches it through OnEntityInvalidated.
            using (var requestDlg = new CardRequestDlg(requestItem.CredentialGuid))
            {
                requestDlg.Initialize(Workspace);
                requestDlg.ShowDialog();
            }
        }

        #endregion

        #region Assign command

        /// <summary>
        /// Unlike modify, assignment accepts several rows at once and passes their cardholders
        /// together.
        /// </summary>
        private void OnAssignCardCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //Multiple select cards for a cardholder

            e.CanExecute = m_lvRequests.SelectedItems.Count > 0;
            e.Handled = true;
        }

        /// <summary>
        /// Collects one cardholder id per selected row, in selection order, so two requests by the
        /// same cardholder add that id twice.
        /// </summary>
        private void OnAssignCardExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            IList<Guid> cardholderlist = new List<Guid>();
            foreach (CredentialRequestItem item in m_lvRequests.SelectedItems)
            {
                cardholderlist.Add(item.CardholderGuid);
            }

            using (var cardRequestsDlg = new AssignCardDlg(cardholderlist))
            {
                cardRequestsDlg.Initialize(Workspace);
                cardRequestsDlg.ShowDialog();
            }
        }

        #endregion

        #region Database events

        /// <summary>
        /// Called when an entity has been removed from the Directory.
        /// </summary>
        /// <param name="sender">The proxy.</param>
        /// <param name="e">The EventArgs</param>
        private void OnEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            // Each update in a batch is handled on its own; entity types other than credential and
            // cardholder are ignored.
            foreach (EventInsertData update in e.Updates)
            {
                if (update.EntityType == EntityType.Credential)
                {
                    // A removed credential drops at most one row, the first whose credential id
                    // matches.
                    CredentialRequestItem requestItem = m_credentialItems.FirstOrDefault((r) => r.CredentialGuid == update.EntityGuid);
                    if (requestItem != null)
                    {
                        // m_credentialGuids is pruned together with the row, so both collections
                        // keep describing the same credentials.
                        if (m_credentialGuids.Contains(requestItem.CredentialGuid))
                        {
                            m_credentialGuids.Remove(requestItem.CredentialGuid);
                        }
                        m_credentialItems.Remove(requestItem);
                    }
                }
                else if (update.EntityType == EntityType.Cardholder)
                {
                    // when a cardholder is deleted, we have to remove all the request items with its guid.
                    foreach (CredentialRequestItem requestItem in m_credentialItems.Where((r) => r.CardholderGuid == update.EntityGuid).ToList())
                    {
                        // The matches were copied with ToList before this loop because removing
                        // from m_credentialItems while enumerating a live Where over it would
                        // throw. Every request of the removed cardholder goes; for example, two
                        // pending cards both vanish.
                        if (m_credentialGuids.Contains(requestItem.CredentialGuid))
                        {
                            m_credentialGuids.Remove(requestItem.CredentialGuid);
                        }
                        m_credentialItems.Remove(requestItem);
                    }
                }
            }
        }

        /// <summary>
        /// Called when an entity has been invalidated in the Directory database.
        /// </summary>
        /// <param name="sender">The proxy.</param>
        /// <param name="e">The EventArgs.</param>
        private void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            foreach (EventUpdateData update in e.Updates)
            {
                // Only credentials already shown are handled. If the credential still loads but
                // its type is no longer RequestToCard, the row is dropped. Otherwise, including
                // when the credential no longer loads, the row re-reads its request fields.
                if (update.EntityType == EntityType.Credential)
                {
                    CredentialRequestItem requestItem = m_credentialItems.FirstOrDefault((r) => r.CredentialGuid == update.EntityGuid);
                    if (requestItem != null)
                    {
                        var credential = Proxy.EntityManager.GetEntity<IBOCredential>(update.EntityGuid);
                        if (credential != null && credential.CredentialType != CredentialType.RequestToCard)
                        {
                            m_credentialItems.Remove(requestItem);
                        }
                        else
                        {
                            requestItem.Refresh();
                        }
                    }
                }
            }
        }

        #endregion

        #region Print encoders menu

        /// <summary>
        /// Executes when an item of the print menu is clicked.
        /// </summary>
        private void OnButtonPrintingContextMenuItemClicked(object sender, RoutedEventArgs e)
        {
            // The chosen printer is stored in the workspace options before the selection is
            // checked, so the choice is kept even when no row is selected and nothing prints.
            MenuItem item = sender as MenuItem;
            if (item != null)
            {
                IBadgePrinter encoder = item.DataContext as IBadgePrinter;
                if (encoder != null)
                {
                    Workspace.Options["CredentialEncoder"]["SelectedPrinter"] = encoder.UniqueId;

                    if (m_lvRequests == null || m_lvRequests.SelectedItems.Count == 0)
                    {
                        return;
                    }

                    // OfType skips any selected item that is not a request row; if none remain, no
                    // dialog opens.
                    List<Guid> guids = m_lvRequests.SelectedItems.OfType<CredentialRequestItem>().Select(credentialRequestItem => credentialRequestItem.CredentialGuid).ToList();
                    if (guids.Count > 0)
                    {
                        // The print dialog gets the chosen encoder and all selected credential ids
                        // in one call, and is disposed after its modal run.
                        using (var dlg = new Lantedor.AccessControl.Windows.Controls.Credentials.CredentialRequestsPrintDlg(encoder))
                        {
                            dlg.Initialize(Workspace, guids);
                            dlg.ShowDialog();
                        }
                    }
                }
            }
        }

        #endregion

        #region Misc. methods

        /// <summary>
        /// Event handler called when a user double click on a given credential request.
        /// </summary>
        /// <param name="sender">The underlying dependency item which raised the event.</param>
        /// <param name="e">Arguments about the mouse button event.</param>
        private void OnRequestDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same flow as the assign command, but for the single double-clicked row; events from
            // senders other than a ListBoxItem bound to a request row are ignored.
            ListBoxItem listBoxItem = sender as ListBoxItem;
            if (listBoxItem == null)
            {
                return;
            }

            CredentialRequestItem requestItem = listBoxItem.DataContext as CredentialRequestItem;
            if (requestItem == null)
            {
                return;
            }

            IList<Guid> cardholderlist = new List<Guid>();
            cardholderlist.Add(requestItem.CardholderGuid);

            using (var cardRequestsDlg = new AssignCardDlg(cardholderlist))
            {
                cardRequestsDlg.Initialize(Workspace);
                cardRequestsDlg.ShowDialog();
            }
        }

        /// <summary>
        /// Initializes the resources.
        /// </summary>
        private void InitializeResources()
        {
            // The converters are shared resources looked up by key, and each gets the workspace
            // time zone service so UTC times display in local time. A resource that is missing or
            // of another type is skipped without error.
            ITimeZoneService timezoneService = Workspace.Services.Get<ITimeZoneService>();
            UtcTimeToLocalStringConverter converter = FindResource("UtcTimeToLocalStringConverter") as UtcTimeToLocalStringConverter;
            RequestActivationToStringConverter activationConverter = FindResource("RequestActivationToStringConverter") as RequestActivationToStringConverter;

            if (converter != null)
            {
                converter.Initialize(timezoneService);
            }

            if (activationConverter != null)
            {
                activationConverter.Initialize(timezoneService);
            }
        }

        /// <summary>
        /// Retrieves the list of credentials requests.
        /// </summary>
        private void RetrieveCredentialsRequests()
        {
            // The busy state is raised before the query starts and lowered from the callbacks on
            // the dispatcher. Only credentials with AccessStatus RequestToCard are requested.
            IsFetching = true;
            CredentialPageQuery query = new CredentialPageQuery();
            query.AccessStatus.Add(AccessStatus.RequestToCard);
            Workspace.Proxy.EntityManager.BeginEntityQuery(query, OnCredentialsRetrieved);
        }

        /// <summary>
        /// Initializes the credential encoders.
        /// </summary>
        private void InitializeCredentialEncoders()
        {
            // The list is rebuilt from scratch on each call. Components that are not IBadgePrinter
            // are skipped, and encoders are listed in ascending Priority; for example, priorities
            // 3, 1, 2 appear in the order 1, 2, 3.
            m_printerItems.Clear();
            var printers = Workspace.Components[Synergis.Common.Interfaces.Components.Components.BadgePrinter];
            if (printers != null && printers.Count > 0)
            {
                // Put encoders by priority
                foreach (IBadgePrinter encoder in printers.OfType<IBadgePrinter>().OrderBy(c => c.Priority))
                {
                    m_printerItems.Add(encoder);
                }

                if (m_printerItems.Count > 0)
                {
                    // Set only when one or more encoders were added.
                    HasPrinterItems = true;
                }
            }
        }

        #endregion

        public ReadOnlyObservableCollection<CredentialRequestItem> CredentialItems
        {
            // Each get wraps the same backing collection in a new read-only view, so bindings see
            // later adds and removes but cannot change the list.
            get { return new ReadOnlyObservableCollection<CredentialRequestItem>(m_credentialItems); }
        }

        public ReadOnlyObservableCollection<IBadgePrinter> PrinterItems
        {
            get { return new ReadOnlyObservableCollection<IBadgePrinter>(m_printerItems); }
        }

        /// <summary>
        /// Rows shown in the list; changed by the load callback on the dispatcher and by the entity
        /// event handlers.
        /// </summary>
        private readonly ObservableCollection<CredentialRequestItem> m_credentialItems = new ObservableCollection<CredentialRequestItem>();
        private readonly ObservableCollection<IBadgePrinter> m_printerItems = new ObservableCollection<IBadgePrinter>();
        /// <summary>
        /// Credential ids of the loaded rows, rebuilt together with m_credentialItems and pruned by
        /// OnEntityRemoved.
        /// </summary>
        private readonly IList<Guid> m_credentialGuids = new List<Guid>();

        #endregion

        #region RoutedUICommands
        /// <summary>
        /// Static routed commands; the first argument is the display text, the second the command
        /// name and the third the owning type.
        /// </summary>
        public static RoutedUICommand AssignCardCommand = new RoutedUICommand("Assign card to cardholder", "AssignCardCommand", typeof(CardRequestsDlg));

        public static RoutedUICommand ModifyRequestCommand = new RoutedUICommand("Modify crequential request", "ModifyRequestCommand", typeof(CardRequestsDlg));
        #endregion
    }
}
