/*
 * Walks a batch of cardholders through credential assignment one at a time. Initialize must run
 * first: it builds the credential entry controls as tabs and loads the given cardholder IDs into a
 * list whose first entry is marked waiting. Each credential raised by an entry control goes to the
 * cardholder at m_currentCardholderIndex. A new credential is rejected when a listed cardholder
 * already holds the same unique ID, and an existing one is rejected through GetErrorMessage. On
 * acceptance the index advances, the next cardholder is marked waiting, AllCardholdersProcessed is
 * recomputed, and the cardholder's card credentials are rewritten and saved, with changed GUIDs
 * collected for printing.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;

    using Lantedor.AccessControl.Interfaces;
    using Lantedor.AccessControl.Interfaces.Services;
    using Lantedor.AccessControl.Windows.Controls.Credentials.CardIdentifier;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleAccessControl.Controls;
    using Lantedor.Epsilon.ModuleAccessControl.Controls.Credentials;
    using Lantedor.Epsilon.ModuleAccessControl.Pages.CredentialEnrollment;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.Credentials;
    using Lantedor.Sentinel.Credentials;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Windows.Controls;

    public partial class AssignCardDlg : WorkspaceWindow
    {
        /// <summary>
        /// OnCredentialRetrieved compares this cap against the count of m_credentialEntries, and
        /// the batch creation controls receive it as their BatchCreationMaximum.
        /// </summary>
        public const int MaxCredentialAdded = 5000;

        /// <summary>
        /// Bindable flag, false by default, set after each accepted credential to whether the index
        /// has passed the last cardholder.
        /// </summary>
        public static readonly DependencyProperty AllCardholdersProcessedProperty = DependencyProperty.Register("AllCardholdersProcessed", typeof(bool), typeof(AssignCardDlg), new PropertyMetadata(false));

        private readonly IList<Guid> m_cardholderGuids;

        /// <summary>
        /// Holds the cardholders in the order of the given GUIDs, leaving out any the entity
        /// manager could not load; m_currentCardholderIndex points into this list.
        /// </summary>
        private readonly ObservableCollection<CardholderItem> m_cardholders = new ObservableCollection<CardholderItem>();

        private readonly ObservableCollection<CredentialEntryItem> m_credentialEntries = new ObservableCollection<CredentialEntryItem>();

        /// <summary>
        /// Index of the cardholder now waiting for a credential; it equals m_cardholders.Count once
        /// every cardholder has one.
        /// </summary>
        private int m_currentCardholderIndex;

        /// <summary>
        /// GetBatchEntryControls builds this list once and reuses it; OnClose disposes the controls
        /// and sets it back to null.
        /// </summary>
        private List<ICredentialEntryControl> m_credentialEntryControls;
        public bool AllCardholdersProcessed
        {
            get { return (bool)GetValue(AllCardholdersProcessedProperty); }
            set { SetValue(AllCardholdersProcessedProperty, value); }
        }

        public ReadOnlyObservableCollection<CardholderItem> Cardholders
        {
            // Each read wraps the live collection in a new read-only view, so callers see later
            // changes but cannot add or remove items.
            get { return new ReadOnlyObservableCollection<CardholderItem>(m_cardholders); }
        }

        /// <summary>
        /// OnPrintCards passes these credential GUIDs to the print service;
        /// UpdateCardholderCredential appends to the list each time a credential is changed.
        /// </summary>
        public IList<Guid> UpdatedCredentials { get; private set; }

        /// <summary>
        /// The GUIDs are only stored here; their entities are loaded later, when Initialize calls
        /// PopulateCardholders.
        /// </summary>
        public AssignCardDlg(IList<Guid> cardholderGuids)
        {
            UpdatedCredentials = new List<Guid>();
            m_cardholderGuids = cardholderGuids;
            InitializeComponent();
            FlowDirection = TLanguage.CultureFlowDirection;
        }

        /// <summary>
        /// Handles CredentialRetrieved from every entry control; cardholder stays null unless
        /// someone is waiting, and the check after validation returns without changes when
        /// validation failed or nobody is waiting.
        /// </summary>
        private void OnCredentialRetrieved(object sender, CredentialEntryEventArgs e)
        {
            if (m_credentialEntries.Count >= MaxCredentialAdded)
            {
                return;
            }

            var isValid = true;

            CardholderItem cardholder = null;
            var credentialEntry = e.CredentialEntry;
            // For a new credential the only check is for a duplicate among credentials already
            // given in this dialog; a duplicate sets the cardholder's error message.
            if (credentialEntry.IsNew)
            {
                if (GetCurrentlyWaitingCardholder(out cardholder))
                {
                    if (cardholder != null
                        && IsCredentialAlreadyAssigned(credentialEntry.Credential.UniqueID))
                    {
                        isValid = false;
                        cardholder.ErrorMessage = TLanguage.GetString(4487);
                    }
                }
            }
            else
            {
                // An existing credential needs a non-empty entity and a waiting cardholder,
                // otherwise it is rejected without showing any message.
                if (e.CredentialEntry != null
                    && e.CredentialEntry.Entity != Guid.Empty
                    && GetCurrentlyWaitingCardholder(out cardholder)
                    && cardholder != null)
                {
                    var boCredential = Proxy.EntityManager.GetEntity<IBOCredential>(e.CredentialEntry.Entity);
                    if (boCredential != null)
                    {
                        string message;
                        // Fails when the stored credential already belongs to a cardholder or was
                        // imported from an external system; GetErrorMessage also supplies the text
                        // to show.
                        isValid = GetErrorMessage(boCredential, out message);
                        if (!isValid)
                        {
                            cardholder.ErrorMessage = message;
                        }
                    }
                }
                else
                {
                    isValid = false;
                }
            }

            if (!isValid || cardholder == null)
            {
                return;
            }

            // Clears any message left by an earlier rejected credential for this cardholder.
            cardholder.ErrorMessage = string.Empty;

            cardholder.Credential = credentialEntry;
            // The index advances before the end check: with 3 cardholders, the third accepted
            // credential moves the index to 3, SetNextCardholderWaiting does nothing, and
            // IsEndOfListReached returns true.
            m_currentCardholderIndex++;
            SetNextCardholderWaiting();

            AllCardholdersProcessed = IsEndOfListReached();
            // The data is written only after the dialog state has advanced, so a cardholder that
            // can no longer be loaded still counts as processed.
            UpdateCardholderCredential(cardholder);
        }

        private void OnPrintCards(object sender, RoutedEventArgs e)
        {
            // Nothing is printed when the workspace offers no print service.
            var printService = Workspace.Services.Get<IPrintService>();
            if (printService != null)
            {
                printService.PrintBadge(UpdatedCredentials);
            }
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            // With the null-conditional call, a second close does nothing; each control is
            // disposed and the list is dropped, so GetBatchEntryControls would build new controls
            // if called again.
            m_credentialEntryControls?.ForEach(
                control => ((IDisposable)control).Dispose());
            m_credentialEntryControls = null;
        }

        /// <summary>
        /// Checks run in order (missing entity, owned by a cardholder, imported); the first that
        /// fails sets the message and returns false, otherwise the result is true with an empty
        /// message.
        /// </summary>
        private static bool GetErrorMessage(IBOCredential boCredential, out string message)
        {
            message = string.Empty;

            if (boCredential == null)
            {
                message = TLanguage.GetString(4148);
                return false;
            }

            if (boCredential.Cardholder != Guid.Empty)
            {
                message = TLanguage.GetString(4487);
                return false;
            }

            if (boCredential.IsImportedFromExternalSystem)
            {
                message = TLanguage.GetString(5137);
                return false;
            }

            return true;
        }
        /// <summary>
        /// The AddCredentials privilege adds the automatic reader and manual entry controls;
        /// ModifyCredentialAssociationToCardholder adds the existing-card entry; with neither
        /// privilege the list is empty.
        /// </summary>
        public List<ICredentialEntryControl> GetBatchEntryControls()
        {
            if (m_credentialEntryControls == null)
            {
                var entryControls = new List<ICredentialEntryControl>();

                if (Workspace.Privileges.HasPrivilege(Privilege.AddCredentials))
                {
                    entryControls.Add(new AutomaticCredentialReader());
                    entryControls.Add(new ManualCardEntry());
                }

                if (Workspace.Privileges.HasPrivilege(Privilege.ModifyCredentialAssociationToCardholder))
                {
                    entryControls.Add(
                        new ExistingCardEntry
                        {
                            Height = 100,
                        });
                }

                foreach (var entryControl in entryControls)
                {
                    // Each control is initialized with the workspace before its user settings are
                    // loaded and before batch settings are applied.
                    entryControl.Initialize(Workspace);

                    entryControl.LoadUserSettings();

                    // Only the two creation controls are switched to batch mode with the cap, and
                    // the existing-card control keeps its own mode.
                    if (entryControl is AutomaticCredentialReader || entryControl is ManualCardEntry)
                    {
                        entryControl.OperationMode = CardEntryControlType.Batch;
                        entryControl.IsBatchEntryEnabled = true;
                        entryControl.BatchCreationMaximum = MaxCredentialAdded;
                    }

                    // The handler is subscribed only once per control, because this block runs
                    // only while the cached list is null.
                    entryControl.CredentialRetrieved += OnCredentialRetrieved;
                }

                m_credentialEntryControls = entryControls;
            }

            return m_credentialEntryControls;
        }

        /// <summary>
        /// Returns an empty string, which becomes an empty tab header, when no credential
        /// management service is available.
        /// </summary>
        public string GetCredentialEntryControlName(ICredentialEntryControl control)
        {
            var credentialManagementService = Workspace.Services.Get<ICredentialManagementService>();
            if (credentialManagementService != null)
            {
                return credentialManagementService.GetCardEntryControlName(control.GetType());
            }

            return string.Empty;
        }

        public override void Initialize(IWorkspace workspace)
        {
            // The base call must come first because both populate steps read Workspace.
            base.Initialize(workspace);
            PopulateBatchEntryControls();
            PopulateCardholders();
        }
        /// <summary>
        /// Returns false with a null cardholder when the list is empty or every cardholder is
        /// already processed.
        /// </summary>
        private bool GetCurrentlyWaitingCardholder(out CardholderItem cardholder)
        {
            cardholder = null;
            if (m_cardholders.Count > 0 && m_currentCardholderIndex < m_cardholders.Count)
            {
                cardholder = m_cardholders[m_currentCardholderIndex];

                return true;
            }

            return false;
        }

        /// <summary>
        /// Scans every cardholder, including those not yet reached, skips those without a
        /// credential, and compares unique IDs as exact strings.
        /// </summary>
        private bool IsCredentialAlreadyAssigned(string uniqueId)
        {
            foreach (var cardholder in m_cardholders)
            {
                if (cardholder.Credential != null
                    && cardholder.Credential.Credential != null
                    && cardholder.Credential.Credential.UniqueID == uniqueId)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsEndOfListReached()
        {
            return m_currentCardholderIndex >= m_cardholders.Count;
        }

        /// <summary>
        /// Adds one tab per control, in the order GetBatchEntryControls returns them, with the
        /// control as the tab's content.
        /// </summary>
        private void PopulateBatchEntryControls()
        {
            foreach (var control in GetBatchEntryControls())
            {
                var item = new TabItem
                               {
                                   Header = GetCredentialEntryControlName(control),
                               };

                item.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                item.VerticalContentAlignment = VerticalAlignment.Center;
                item.Content = control;

                m_tabControlCreationEntry.Items.Add(item);
            }
        }

        private void PopulateCardholders()
        {
            // GUIDs whose entities cannot be loaded are skipped, so positions in m_cardholders may
            // not line up with positions in m_cardholderGuids.
            foreach (var guid in m_cardholderGuids)
            {
                var boCardholder = Workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(guid);

                if (boCardholder != null)
                {
                    var item = new CardholderItem(Workspace.Proxy, boCardholder);
                    m_cardholders.Add(item);
                }
            }

            // The first cardholder is waiting for badge.
            if (m_cardholders.Count > 0)
            {
                m_cardholders[0].CardAssignState = CredentialAssignState.Waiting;
            }
        }

        private void SetNextCardholderWaiting()
        {
            // Pass the next cardholder on the list to waiting for badge state
            if (m_currentCardholderIndex < m_cardholders.Count)
            {
                m_cardholders[m_currentCardholderIndex].CardAssignState = CredentialAssignState.Waiting;
            }
        }

        /// <summary>
        /// Reloads the cardholder and walks its card-type credentials, and does nothing if the
        /// cardholder is gone. A new credential rewrites the existing card credentials in place. An
        /// existing credential takes over the request of the first card credential and ends the
        /// loop.
        /// </summary>
        private void UpdateCardholderCredential(CardholderItem cardholderItem)
        {
            var cardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(cardholderItem.Guid);
            if (cardholder == null)
            {
                return;
            }

            var credentialReplaced = false;
            var oldCredentialGuid = Guid.Empty;
            var newCredentialGuid = Guid.Empty;
            foreach (var credentialGuid in cardholder.Credentials)
            {
                var oldCredential = Proxy.EntityManager.GetEntity<IBOCredential>(credentialGuid);

                // Credentials that cannot be loaded or are not cards are left alone and do not set
                // credentialReplaced.
                if (oldCredential == null || oldCredential.CredentialType != CredentialType.Card)
                {
                    continue;
                }

                // There is no break here, so every card credential the cardholder holds is
                // rewritten with the new identity, and each one's GUID is added to
                // UpdatedCredentials.
                if (cardholderItem.Credential.IsNew)
                {
                    UpdatedCredentials.Add(credentialGuid);

                    var newCredential = new CredentialIdentifierModel(cardholderItem.Credential).ToICredential();
                    oldCredential.Cardholder = cardholderItem.Guid;
                    oldCredential.UniqueID = cardholderItem.Credential.Credential.UniqueID;
                    oldCredential.CredentialType = newCredential.CredentialType;
                    oldCredential.XmlData = TCredentialUtils.GetXml(newCredential);
                    oldCredential.CompleteCredentialRequest();
                }
                else
                {
                    var newCredential = Proxy.EntityManager.GetEntity<IBOCredential>(cardholderItem.Credential.Entity);
                    if (newCredential != null)
                    {
                        oldCredentialGuid = credentialGuid;
                        newCredentialGuid = cardholderItem.Credential.Entity;

                        UpdatedCredentials.Add(newCredentialGuid);

                        // The request is read before it is cancelled, so its badge template and
                        // the request itself can be carried over to the new credential.
                        var request = oldCredential.GetCredentialRequest();
                        oldCredential.CancelCredentialRequest();

                        // Assign the new credential to the cardholder
                        newCredential.Cardholder = cardholderItem.Guid;
                        newCredential.LastSelectedBadgeTemplate = request.BadgeTemplate;

                        newCredential.CompleteCredentialRequest(request);

                        // An existing credential replaces a single old card credential.
                        credentialReplaced = true;
                        break;
                    }
                }

                // Reached after the new-credential branch, and also when the existing credential
                // cannot be loaded; in both cases oldCredentialGuid and newCredentialGuid are
                // still Guid.Empty.
                credentialReplaced = true;
            }

            // Any card credential that reaches the end of the loop body swaps the stored GUIDs on
            // the cardholder and saves through UpdateDS.
            if (credentialReplaced)
            {
                cardholder.RemoveCredential(oldCredentialGuid);

                // Update the cardholder entity with the new credential
                cardholder.AddCredential(newCredentialGuid);

                Proxy.EntityManager.UpdateDS();
            }
        }
    }
}
