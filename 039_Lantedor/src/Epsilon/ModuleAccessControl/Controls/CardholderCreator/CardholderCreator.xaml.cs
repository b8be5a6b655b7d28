/*
 * Edits a cardholder or visitor inside one control. Initialize creates a
 * CardholderCreatorPresenter for the workspace and entity type, and hands that presenter to the
 * identity tab, the access-rights tab, the image selector and the embedded credential creator,
 * which all share it. Command handlers validate through Validate and IsEntityValid, and each
 * CanExecute query also refreshes ErrorMessage. Save handlers check required custom fields, save
 * through the presenter, and then either raise Closed or step through AvailableEntities and raise
 * SelectedEntityChanged. Credentials are added from a context menu of card entry controls filtered
 * by the user's privileges, or edited in the embedded creator, whose result comes back through
 * OnCredentialCreatorClosed. Initialize must run before any command, because nearly every handler
 * reads Workspace and Presenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Lantedor.AccessControl.Common.System;
using Lantedor.AccessControl.Interfaces.Components;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.AccessControl.Windows.Controls.Visitors;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Credential.Management;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Visitor.Dialog;
using Lantedor.Net;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Images;
using Lantedor.Platform.Windows.Controls.Model;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using static Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.DSProxy.Workflows;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Entities.Models;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Reporting.AccessControl;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator
{
    /// <summary>
    /// Cardholder/Visitor creation/editing control
    /// </summary>
    public partial class CardholderCreator : UserControl, IDisposable
    {
        #region Dependency Properties

        /// <summary>
        /// Backs ErrorMessage and is registered under that name with an empty-string default. It
        /// holds the text produced by the most recent Validate call made from a save CanExecute
        /// handler.
        /// </summary>
        public static readonly DependencyProperty HasErrorsProperty = DependencyProperty.Register("ErrorMessage", typeof(string), typeof(CardholderCreator), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Backs ImportToolTip. Initialize sets it to the generic import text when the presenter
        /// has many field extractors, or to the name of the first extractor when it has some.
        /// </summary>
        public static readonly DependencyProperty ImportToolTipProperty = DependencyProperty.Register("ImportToolTip", typeof(string), typeof(CardholderCreator));
        /// <summary>
        /// Backs Presenter. Storing it as a dependency property lets bindings pick up the presenter
        /// that Initialize creates. Dispose sets it back to null.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register("Presenter", typeof(CardholderCreatorPresenter), typeof(CardholderCreator));

        #endregion Dependency Properties

        #region Events

        /// <summary>
        /// Raised when closing
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Raised when the selected entity has changed.
        /// </summary>
        public event EventHandler<DetailViewRequestArgs> SelectedEntityChanged;

        #endregion Events

        #region Fields

        /// <summary>
        /// Ordered guids of the visible entities. Save-and-previous and save-and-next move through
        /// this list and wrap around at both ends. The setter replaces the list reference and does
        /// not copy it.
        /// </summary>
        private List<Guid> m_availableGuids = new List<Guid>();
        /// <summary>
        /// Lazily filled from Resources by AddCredentialMenu and reused on every later
        /// add-credential command.
        /// </summary>
        private ContextMenu m_addCredentialMenu;
        private Identity.IdentityTab m_identityTab;
        private AccessRights.AccessRightsTab m_accessRightsTab;
        /// <summary>
        /// The credential currently open in m_credentialCreator. The edit command sets it, and
        /// OnCredentialCreatorClosed uses it as the item to replace, then clears it whether the
        /// edit was accepted or cancelled.
        /// </summary>
        private CredentialModel m_modelBeingEdited;

        #endregion Fields

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public CardholderCreator()
        {
            InitializeComponent();
            // A context menu is not part of this control's visual tree. Sharing the control's name
            // scope lets names used inside the extractor menu resolve against this control.
            NameScope.SetNameScope(m_cardholderFieldsExtractorsContextMenu, NameScope.GetNameScope(this));

            // Both tabs are built in code rather than in markup. They stay empty until Initialize
            // passes them the workspace and presenter.
            m_identityTab = new Epsilon.ModuleAccessControl.Controls.CardholderCreator.Identity.IdentityTab();
            m_accessRightsTab = new AccessRights.AccessRightsTab();

            // Verify nothing has changed from xaml
            TabItem identityTab = (TabItem)m_segmentToolbar.Items[0];
            // This relies on the toolbar's first two items being TabItems in identity, then
            // access-rights order. A null item is skipped, and that tab gets no content.
            if (identityTab != null)
            {
                identityTab.Content = m_identityTab;
            }

            TabItem accessRightsTab = (TabItem)m_segmentToolbar.Items[1];
            if (accessRightsTab != null)
            {
                accessRightsTab.Content = m_accessRightsTab;
            }

            // Initial focus is set only after the control is loaded, in OnLoaded.
            Loaded += OnLoaded;
        }

        #endregion constructors

        #region Properties

        /// <summary>
        /// The entity guid being worked on
        /// </summary>
        public Guid Entity
        {
            // Reads Guid.Empty when no presenter or no cardholder is loaded. The setter asks the
            // presenter to load that entity and does nothing while Presenter is null.
            get => (Presenter != null && Presenter.Cardholder != null) ? Presenter.Cardholder.Entity : Guid.Empty;
            set => Presenter?.SetEntity(value);
        }

        /// <summary>
        /// All available entities that are currently visible
        /// </summary>
        public List<Guid> AvailableEntities
        {
            get => m_availableGuids;
            set => m_availableGuids = value;
        }

        /// <summary>
        /// The error message.
        /// </summary>
        public string ErrorMessage
        {
            get { return (string)GetValue(HasErrorsProperty); }
            set => SetValue(HasErrorsProperty, value);
        }

        /// <summary>
        /// The import button tooltip.
        /// </summary>
        public string ImportToolTip
        {
            get { return (string)GetValue(ImportToolTipProperty); }
            set => SetValue(ImportToolTipProperty, value);
        }

        /// <summary>
        /// XAML Presenter.
        /// </summary>
        public CardholderCreatorPresenter Presenter
        {
            get=>(CardholderCreatorPresenter)GetValue(PresenterProperty);
            set => SetValue(PresenterProperty, value);
        }

        /// <summary>
        /// Workspace.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// The add credential context menu from the resources.
        /// </summary>
        private ContextMenu AddCredentialMenu
        {
            get
            {
                // The resource is looked up only while the cache is null. If "AddCredentialMenu"
                // is missing, the lookup repeats on every access and the property returns null, so
                // the add handler shows nothing.
                if (m_addCredentialMenu == null)
                {
                    if (Resources.Contains("AddCredentialMenu"))
                    {
                        m_addCredentialMenu = Resources["AddCredentialMenu"] as ContextMenu;
                    }
                }
                return m_addCredentialMenu;
            }
        }
        #endregion Properties

        /// <summary>
        /// Raises the <see cref="SelectedEntityChanged"/> event.
        /// </summary>
        /// <param name="e">The event args to raise with.</param>
        public void OnSelectedEntityChanged(DetailViewRequestArgs e)
        {
            // Save-and-previous and save-and-next call this after changing Entity, so listeners
            // receive the newly selected guid.
            SelectedEntityChanged?.Invoke(this, e);
        }

        #region Destructors, IDisposable implementation

        /// <summary>
        /// IDispose implementation
        /// </summary>
        public void Dispose()
        {
            // Runs the managed cleanup path of Dispose(bool).
            Dispose(true);
        }

        /// <summary>
        /// Virtual dispose
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches this control's command handlers before the tabs, the creator and the
                // presenter they use are disposed below.
                CommandBindings.Clear();

                if (m_identityTab != null)
                {
                    m_identityTab.Dispose();
                    m_identityTab = null;
                }

                if (m_accessRightsTab != null)
                {
                    m_accessRightsTab.Dispose();
                    m_accessRightsTab = null;
                }

                if (m_credentialCreator != null)
                {
                    // The Closed handler is removed before the creator is disposed, so a late
                    // close no longer calls back into this control.
                    m_credentialCreator.Closed -= OnCredentialCreatorClosed;
                    m_credentialCreator.Dispose();
                }

                if (m_imageSelector != null)
                {
                    m_imageSelector.Dispose();
                    m_imageSelector = null;
                }

                if (Presenter != null)
                {
                    // Must run while Presenter is still set: UnsubscribePresenter reads Presenter
                    // and does nothing once it is null.
                    UnsubscribePresenter();
                    Presenter.Dispose();
                    Presenter = null;
                }
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~CardholderCreator()
        {
            // With disposing false, Dispose(bool) skips every cleanup step.
            Dispose(false);
        }

        #endregion Destructors, IDisposable implementation

        #region Event Handlers

        /// <summary>
        /// Key down event that raises the close command on an escape.
        /// </summary>
        /// <param name="sender">Sender for this event.</param>
        /// <param name="e">Arguments for this event.</param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Escape runs Close with a null parameter. OnCommandCloseExecuted may then prompt to
            // save if the entity has changes.
            if (e.Key == Key.Escape)
            {
                Commands.Close.Execute(null, this);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The button activity report was clicked.
        /// </summary>
        /// <param name="sender">Sender that initiated this event.</param>
        /// <param name="e">Arguments for this event.</param>
        private void OnButtonActivityReportClick(object sender, RoutedEventArgs e)
        {
            // Does nothing for an entity that has not been saved yet.
            if (!Presenter.Cardholder.IsNew)
            {
                Guid reportGuid;
                // A cardholder gets the cardholder activity report. Every other entity type gets
                // the visitor activity report.
                if (Presenter.EntityType == EntityType.Cardholder)
                {
                    reportGuid = ReportsProvider.GetReportGuid(typeof(CardholderActivityReport));
                }
                else
                {
                    reportGuid = ReportsProvider.GetReportGuid(typeof(VisitorActivityReport));
                }

                Presenter.CreateReport(reportGuid);
            }
        }

        /// <summary>
        /// The audit trails button was clicked.
        /// </summary>
        /// <param name="sender">Sender that initiated this event.</param>
        /// <param name="e">Arguments for this event.</param>
        private void OnButtonAuditTrailsReportClick(object sender, RoutedEventArgs e)
        {
            if (!Presenter.Cardholder.IsNew)
            {
                // The audit trail input is the entity guid followed by every credential guid. For
                // example, a cardholder with two credentials sends three guids.
                List<Guid> inputParameters = new List<Guid> { Presenter.Cardholder.Entity };
                inputParameters.AddRange(Presenter.CredentialsPresenter.Credentials);
                Presenter.CreateReport(ReportGuids.AuditTrails, inputParameters);
            }
        }

        /// <summary>
        /// The button credential activity report was clicked.
        /// </summary>
        /// <param name="sender">Sender that initiated this event.</param>
        /// <param name="e">Arguments for this event.</param>
        private void OnButtonCredentialActivityReportClick(object sender, RoutedEventArgs e)
        {
            if (!Presenter.Cardholder.IsNew)
            {
                // Credential activity takes only the credential guids, not the cardholder guid.
                Guid reportGuid = ReportsProvider.GetReportGuid(typeof(CredentialActivityReport));
                Presenter.CreateReport(reportGuid, Presenter.CredentialsPresenter.Credentials);
            }
        }

        /// <summary>
        /// The import button was clicked.
        /// </summary>
        /// <param name="sender">Sender that initiated this event.</param>
        /// <param name="e">Arguments for this event.</param>
        private void OnButtonImportClicked(object sender, RoutedEventArgs e)
        {
            Presenter.Import();
        }

        /// <summary>
        /// Cardholder changed event.
        /// </summary>
        /// <param name="sender">Sender for this event.</param>
        /// <param name="e">Cardholder args.</param>
        private void OnCardholderChanged(object sender, CardholderModelEventArgs e)
        {
            // Each time the presenter loads another entity, the view returns to the first tab and
            // the image selector is re-initialized with the workspace.
            if (m_segmentToolbar != null)
            {
                m_segmentToolbar.SelectedIndex = 0;
            }

            m_imageSelector.Initialize(Workspace);
        }

        /// <summary>
        /// Validation of the add credential command
        /// </summary>
        private void OnCommandAddCredentialCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when a cardholder is loaded and the user's credential privileges allow
            // ModifyOwner. The Add privilege alone does not enable this command.
            e.CanExecute = (Presenter != null && (Presenter.Cardholder != null) && Presenter.CredentialsPresenter != null && Presenter.CredentialsPresenter.UserPrivileges != null && Presenter.CredentialsPresenter.UserPrivileges.ModifyOwner.IsAllowed);
            e.Handled = true;
        }

        /// <summary>
        /// Add credential command execute.
        /// </summary>
        private void OnCommandAddCredentialExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A CredentialModel parameter is assigned directly. Any other parameter rebuilds the
            // add menu and opens it.
            if (e.Parameter is CredentialModel credentialModel)
            {
                Presenter.CredentialsPresenter.AssignCredential(credentialModel);
            }
            else
            {
                ContextMenu curMenu = AddCredentialMenu;
                if (curMenu != null)
                {
                    // The menu is rebuilt on every execution, so its entries follow the current
                    // privileges, credentials and entity state.
                    curMenu.Items.Clear();
                    MenuItem printPaperBadgeItem = null;

                    List<Type> currentCardEntryControls = null;
                    // Without a credential service, the menu stays empty, no paper badge item is
                    // added and the menu is not opened.
                    ICredentialManagementService credentialManagementService = Workspace?.Services.Get<ICredentialManagementService>();

                    if (credentialManagementService != null)
                    {
                        // Entry controls are listed only when the user has an allowed mode. With
                        // no mode the list stays null, so the menu is not opened, though the paper
                        // badge item is still added to it.
                        CardEntryControlType? operationMode = RetrieveCurrentAllowedEntryType();
                        if (operationMode != null)
                        {
                            currentCardEntryControls = credentialManagementService.EnumerateCardEntryControls(operationMode.Value);
                        }

                        // Paper badge printing is enabled only when IsEntityDirty reports no
                        // pending changes and the loaded cardholder is not new.
                        printPaperBadgeItem = new MenuItem()
                        {
                            Header = Lantedor.Sentinel.Resources.TLanguage.GetString((int)CardholderID.PaperBadgeAddMore),
                            Command = Lantedor.Synergis.Windows.Data.SynergisCommands.SecurityDesk.PrintPaperBadge,
                            IsEnabled = (!IsEntityDirty() && Presenter.Cardholder != null && !Presenter.Cardholder.IsNew)
                        };
                    }

                    if (currentCardEntryControls != null)
                    {
                        foreach (Type cardEntryType in currentCardEntryControls)
                        {
                            // Ensure that this command is only shown for a cardholder that has the required privileges.
                            if (cardEntryType == typeof(RequestCardEntry) && !CanRequestCredential())
                            {
                                continue;
                            }

                            // Administrators see every entry type. Other users see every type for
                            // a new cardholder or one with an empty guid. For an existing
                            // cardholder they see a type only if the service grants that type's
                            // privilege in at least one of the cardholder's partitions. For
                            // example, with partitions A and B and the privilege only in B, the
                            // loop shows the entry after checking B.
                            bool isCommandVisible = false;

                            if (Workspace.Proxy.IsAdministrator)
                            {
                                isCommandVisible = true;
                            }
                            else if (Presenter.Cardholder != null)
                            {
                                if (Presenter.Cardholder.IsNew || Presenter.Cardholder.Entity == Guid.Empty)
                                {
                                    isCommandVisible = true;
                                }
                                else
                                {
                                    foreach (Guid partition in Presenter.Cardholder.Partitions)
                                    {
                                        if (credentialManagementService.HasPrivilege(cardEntryType, partition))
                                        {
                                            isCommandVisible = true;
                                            break;
                                        }
                                    }
                                }
                            }


                            if (isCommandVisible)
                            {
                                MenuItem currentItem = new MenuItem();
                                currentItem.Header = credentialManagementService.GetCardEntryControlName(cardEntryType);
                                currentItem.Command = Lantedor.Synergis.Windows.Data.SynergisCommands.General.DisplayControl;
                                // The entry control type becomes the command parameter of
                                // DisplayControl, and OnCommandDisplayControlExecuted creates a
                                // control of that type.
                                currentItem.CommandParameter = cardEntryType;
                                curMenu.Items.Add(currentItem);
                            }
                        }

                        // The menu opens before the paper badge item is appended, so that item
                        // shows last.
                        curMenu.IsOpen = true;
                    }
                    if (printPaperBadgeItem != null)
                    {
                        curMenu.Items.Add(printPaperBadgeItem);
                    }
                }
            }
        }

        /// <summary>
        /// Temporary card validation
        /// </summary>
        private void OnCommandAssignTemporaryCredentialCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter is CredentialModel credentialModel)
            {
                // For any other parameter, CanExecute keeps its default of false, yet the query is
                // still marked handled.
                e.CanExecute = credentialModel.CanAssignTempCard();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Temporary card command execute.
        /// </summary>
        private void OnCommandAssignTemporaryCredentialExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is CredentialModel credentialModel)
            {
                if (Presenter != null && Presenter.CredentialsPresenter != null)
                {
                    // Handled is set only when a credentials presenter exists to take the
                    // temporary card. Otherwise the command keeps routing.
                    Presenter.CredentialsPresenter.AssignTempCard(credentialModel);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Close command.
        /// </summary>
        private void OnCommandCloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A true bool parameter skips the save prompt. OnCurrentEntityDeleted uses this to
            // close without asking.
            bool forceNoPrompt = false;
            if (e.Parameter is bool val)
            {
                forceNoPrompt = val;
            }

            bool shouldAbortClose = false;

            // The prompt appears only when the entity has changes and a cardholder is loaded. A No
            // result aborts the close, and any other result lets it continue.
            if (!forceNoPrompt && Presenter.IsEntityDirty() && Presenter.Cardholder != null)
            {
                shouldAbortClose = EmoMessageBox.Show(TLanguage.GetString((int)CardholderID.PromptSaveFirst), string.Empty, TLanguage.GetString((int)SecurityDeskID.SaveChanges), TLanguage.GetString(18), EmoMessageBoxImage.Warning, EmoMessageBoxInput.No).Input == EmoMessageBoxInput.No;
            }

            if (forceNoPrompt || !shouldAbortClose)
            {
                // Closing always rolls back uncommitted changes in the entity manager, then clears
                // the presenter's entity, and only then raises Closed.
                Workspace.Proxy.EntityManager.Rollback();

                if (Presenter != null)
                {
                    Presenter.ClearEntity();
                }

                Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Entry control execute.
        /// </summary>
        private void OnCommandDisplayControlExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Presenter != null && Presenter.CredentialsPresenter != null)
            {
                if (e.Parameter is Type credentialType)
                {
                    ICredentialManagementService credentialService = Workspace.Services.Get<ICredentialManagementService>();
                    if (credentialService != null)
                    {
                        // The entry control runs in the same mode the add menu used. With no
                        // allowed mode, nothing is created.
                        CardEntryControlType? operationMode = RetrieveCurrentAllowedEntryType();
                        if (operationMode != null)
                        {
                            ICredentialEntryControl currentEntryControl = credentialService.CreateCardEntryControl(credentialType);
                            currentEntryControl.OperationMode = operationMode.Value;
                            currentEntryControl.Cardholder = Presenter.Cardholder;
                            // This method already does the checks for credential limits and takes care of displaying an error message if needed
                            CredentialEntry result = credentialService.GetCredentialFromControl(currentEntryControl);
                            // User settings are saved and the control disposed as soon as it
                            // returns, whether or not a credential was produced.
                            currentEntryControl.SaveUserSettings();
                            currentEntryControl.Dispose();

                            if (result != null)
                            {
                                // Let the presenter do the checks before editing the credential. If it can be added to the list, edit it.
                                // The presenter will display the error message if any.
                                int errorID;
                                // errorID is read only when AssignCredential returns null.
                                CredentialModel credential = Presenter.CredentialsPresenter.AssignCredential(result, out errorID);
                                if (credential != null)
                                {
                                    // Edit if required fields are not filled
                                    if (!credential.CustomFields.IsValid() && Commands.EditCredential.CanExecute(credential, this))
                                    {
                                        Commands.EditCredential.Execute(credential, this);
                                    }
                                }
                                else
                                {
                                    string errorMessage = TLanguage.GetString(errorID);
                                    // The error box is queued on the dispatcher instead of being
                                    // shown from inside the command handler.
                                    Action action = () =>
                                    {
                                        EmoMessageBox.Show(errorMessage,
                                              string.Empty,
                                              TLanguage.GetString((int)ID.OK),
                                              EmoMessageBoxImage.Error);
                                    };
                                    Dispatcher.BeginInvoke(action);
                                }
                            }
                        }
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Validation of the edit credential command
        /// </summary>
        private void OnCommandEditCredentialCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A paper badge can never be edited. A new credential always can. An existing
            // credential needs ModifyCredentials on that credential entity.
            if (e.Parameter is CredentialModel credentialModel && credentialModel.CredentialType != CredentialType.PaperBadge)
            {
                if (credentialModel.IsNew)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = Workspace.Privileges.HasPrivilege(credentialModel.Entity, Privilege.ModifyCredentials);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Edit credential command execute.
        /// </summary>
        private void OnCommandEditCredentialExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is CredentialModel credentialModel)
            {
                // The model is kept so the creator's result can replace it later. The embedded
                // creator is shown by making it visible, not as a separate dialog.
                m_modelBeingEdited = credentialModel;
                m_credentialCreator.InitializeCredential(credentialModel);
                m_credentialCreator.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Print paper badge command execute.
        /// </summary>
        private void OnCommandPrintPaperBadgeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog is modal, owned by the active monitor's window, and disposed once it
            // closes.
            using (PrintPaperBadgeDlg printDlg = new PrintPaperBadgeDlg())
            {
                printDlg.Owner = Workspace.ActiveMonitor.Window;
                printDlg.Initialize(Workspace);
                printDlg.Cardholder = Presenter.Cardholder;
                printDlg.ShowDialog();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Validation of the remove credential command
        /// </summary>
        private void OnCommandRemoveCredentialCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter is CredentialModel credentialModel)
            {
                // Only a CredentialModel parameter is answered here. Any other parameter leaves
                // the query unhandled so it keeps routing.
                e.CanExecute = (Presenter != null && Presenter.CredentialsPresenter != null && Presenter.CredentialsPresenter.CanRemoveCredential(credentialModel));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Remove credential command execute.
        /// </summary>
        private void OnCommandRemoveCredentialExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Remove command from liste of credentials
            if (e.Parameter is CredentialModel credentialModel)
            {
                Presenter.CredentialsPresenter.DoRemoveCredential(credentialModel);
            }
        }

        /// <summary>
        /// Save and close validation.
        /// </summary>
        private void OnCommandSaveAndCloseCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Presenter != null && Presenter.Cardholder != null && Presenter.CredentialsPresenter != null)
            {
                // Validate also produces the message written to ErrorMessage, so every CanExecute
                // query refreshes the visible error text.
                string message = Validate(out bool isNameValid, out bool isPartitionValid, out bool isEmailValid, out bool isRangeValid, out bool isVisitorEscortValid);

                ErrorMessage = message;

                // Save-and-close needs every validation flag true and unsaved changes on the
                // entity.
                e.CanExecute = isNameValid && isPartitionValid && Presenter.IsEntityDirty() && isEmailValid && isRangeValid && isVisitorEscortValid;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Save and close command execute.
        /// </summary>
        private void OnCommandSaveAndCloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Presenter != null)
            {
                // Required custom fields are checked again on execute. An empty result means the
                // cardholder and each credential have no invalid custom field.
                StringBuilder fields = BuildInvalidFieldsDetails();

                if (fields.Length == 0)
                {
                    // The control closes only if the save succeeds. On failure it stays open with
                    // the entity still loaded.
                    if (Presenter.SaveEntity())
                    {
                        Presenter.ClearEntity();
                        Closed?.Invoke(this, EventArgs.Empty);
                    }
                }
                else
                {
                    // The dialog title is the required-field text followed by a colon, and the
                    // body is the per-section field list.
                    EmoMessageBox.Show(TLanguage.GetString((int)CardholderID.CustomFieldRequired) + ":", fields.ToString(), TLanguage.GetString((int)ID.OK), EmoMessageBoxImage.Error);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Save command validation.
        /// </summary>
        private void OnCommandSaveCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Presenter != null && Presenter.Cardholder != null && Presenter.CredentialsPresenter != null)
            {
                string message = Validate(out bool isNameValid, out bool isPartitionValid, out bool isEmailValid, out bool isRangeValid, out bool isVisitorEscortValid);

                ErrorMessage = message;

                // Uses the same rule as save-and-close: all flags valid and unsaved changes
                // present.
                e.CanExecute = isNameValid && isPartitionValid && Presenter.IsEntityDirty() && isEmailValid && isRangeValid && isVisitorEscortValid;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Command save execute.
        /// </summary>
        private void OnCommandSaveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Presenter != null)
            {
                StringBuilder fields = BuildInvalidFieldsDetails();

                if (fields.Length == 0)
                {
                    // The save runs only if there are changes. Afterwards Entity is set to the
                    // cardholder's own guid, which passes it back through Presenter.SetEntity.
                    if (Presenter.IsEntityDirty() &&
                        Presenter.SaveEntity())
                    {
                        // Need to ensure that the UI is correctly updated in this case
                        Entity = Presenter.Cardholder.Entity;
                    }
                }
                else
                {
                    EmoMessageBox.Show(TLanguage.GetString((int)CardholderID.CustomFieldRequired) + ":", fields.ToString(), TLanguage.GetString((int)ID.OK), EmoMessageBoxImage.Error);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Save and previous command validation.
        /// </summary>
        private void OnCommandSaveAndPreviousNextCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Presenter != null && Presenter.Cardholder != null && Presenter.CredentialsPresenter != null)
            {
                string message = Validate(out bool isNameValid, out bool isPartitionValid, out bool isEmailValid, out bool isRangeValid, out bool isVisitorEscortValid);

                ErrorMessage = message;

                // Unlike save, previous and next do not need unsaved changes. They need at least
                // two visible entities.
                e.CanExecute = isNameValid && isPartitionValid && isEmailValid && isRangeValid && AvailableEntities.Count > 1 && isVisitorEscortValid;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Save and previous command execute.
        /// </summary>
        private void OnCommandSaveAndPreviousExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Presenter != null)
            {
                StringBuilder fields = BuildInvalidFieldsDetails();

                if (fields.Length == 0)
                {
                    bool result = true;
                    // A clean entity is not saved and navigation happens right away. A failed save
                    // stops navigation.
                    if (Presenter.IsEntityDirty())
                    {
                        result = Presenter.SaveEntity();
                    }

                    if (result && AvailableEntities.Count > 0 && Entity != Guid.Empty)
                    {
                        // IndexOf returns -1 for a guid not in the list, and the decrement then
                        // gives -2.
                        int guidIndex = AvailableEntities.IndexOf(Entity);
                        // Wraps to the last entry. For example, with four entities, index 0
                        // becomes 3, and an unlisted guid (-2) also becomes 3.
                        if (--guidIndex < 0)
                        {
                            guidIndex = AvailableEntities.Count - 1;
                        }

                        Guid newSelection = AvailableEntities[guidIndex];
                        Entity = newSelection;

                        if (SelectedEntityChanged != null)
                        {
                            // Listeners receive the guid that was just loaded so they can move
                            // their own selection.
                            OnSelectedEntityChanged(new DetailViewRequestArgs(Entity));
                        }
                    }
                }
                else
                {
                    EmoMessageBox.Show(TLanguage.GetString((int)CardholderID.CustomFieldRequired) + ":", fields.ToString(), TLanguage.GetString((int)ID.OK), EmoMessageBoxImage.Error);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Save and next command execute.
        /// </summary>
        private void OnCommandSaveAndNextExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Presenter != null)
            {
                StringBuilder fields = BuildInvalidFieldsDetails();

                if (fields.Length == 0)
                {
                    bool result = true;
                    if (Presenter.IsEntityDirty())
                    {
                        result = Presenter.SaveEntity();
                    }

                    if (result && AvailableEntities.Count > 0 && Entity != Guid.Empty)
                    {
                        int guidIndex = AvailableEntities.IndexOf(Entity);
                        // Wraps to the first entry. For example, with four entities, index 3
                        // becomes 4 and is reset to 0. An unlisted guid goes from -1 to 0, the
                        // first entity.
                        if (++guidIndex >= AvailableEntities.Count)
                        {
                            guidIndex = 0;
                        }

                        Guid newSelection = AvailableEntities[guidIndex];
                        Entity = newSelection;

                        if (SelectedEntityChanged != null)
                        {
                            OnSelectedEntityChanged(new DetailViewRequestArgs(Entity));
                        }
                    }
                }
                else
                {
                    EmoMessageBox.Show(TLanguage.GetString((int)CardholderID.CustomFieldRequired) + ":", fields.ToString(), TLanguage.GetString((int)ID.OK), EmoMessageBoxImage.Error);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Match with archived visitor execute.
        /// </summary>
        private void OnCommandMatchWithArchivedVisitorExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Presenter == null)
            {
                return;
            }

            // Matching applies only to visitors. For a cardholder, the command does nothing.
            VisitorModel visitorModel = Presenter.Cardholder as VisitorModel;

            if (visitorModel != null)
            {
                using (VisitorSearchDlg visitorSearchDlg = new VisitorSearchDlg())
                {
                    // The dialog is searched before it is shown, so it opens with results for the
                    // trimmed names already entered.
                    visitorSearchDlg.Initialize(Workspace);

                    // Disabling the check-in and edit button
                    visitorSearchDlg.IsCheckinAndEditVisible = false;
                    // Setting the visitors visibility to only archived visitors
                    visitorSearchDlg.VisitorState = VisitorState.Archived;

                    // Defaulting the search with the first name and last name that was entered
                    visitorSearchDlg.Presenter.FirstName = visitorModel.Firstname.Trim();
                    visitorSearchDlg.Presenter.LastName = visitorModel.Lastname.Trim();
                    visitorSearchDlg.Presenter.LaunchSearch();

                    if (visitorSearchDlg.ShowDialog() == true)
                    {
                        // Only the first selected visitor is used.
                        Guid selectedVisitorID = visitorSearchDlg.Presenter.SelectedVisitors[0];
                        // Set the current creation dialog entity to the selected archived visitor
                        visitorModel.Initialize(selectedVisitorID);

                        // Make sure the status and expiration of the visitor are updated in the creation dialog status panel
                        Presenter.ReloadStatusExpirationControl();

                        // Set visitor to dirty so it gets saved as a new visitor
                        visitorModel.IsCustomFieldDirty = true;
                        visitorModel.IsDirty = true;

                        // A picture is copied only when the record is an ArchivedVisitor with a
                        // non-empty picture guid whose GetPicture returns a BitmapSource.
                        // Otherwise the model keeps its current picture.
                        ArchivedVisitor archivedVisitor = Workspace.Proxy.VisitorManager.GetVisitor(selectedVisitorID) as ArchivedVisitor;

                        if (archivedVisitor != null && archivedVisitor.Picture != Guid.Empty)
                        {
                            // Updating the image must happen explicitly, archived visitors have their own version of archived pictures
                            if (archivedVisitor.GetPicture() is BitmapSource pictureSource)
                            {
                                visitorModel.Picture = pictureSource;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Importox import clicked.
        /// </summary>
        private void OnContextMenuImportClicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;

            // The extractor comes from the clicked item's DataContext. Items bound to anything
            // else are ignored.
            if (menuItem != null && menuItem.DataContext is ICardholderFieldsExtractor cardholderFieldsExtractor)
            {
                Presenter.SelectedCardholderFieldsExtractor = cardholderFieldsExtractor;

                // Save current extractor for the next creation of a cardholder. Do not overwrite the Default one
                Workspace.Options["CardholderFieldsExtractor"]["SelectedCardholderFieldsExtractor"] = cardholderFieldsExtractor.UniqueId;
            }
        }

        /// <summary>
        /// Current entity deletion event handler.
        /// </summary>
        private void OnCurrentEntityDeleted(object sender, EventArgs e)
        {
            // The message is queued, while the close runs at once with true, so a deleted entity
            // closes without a save prompt.
            Action deletedMessageAction = () => EmoMessageBox.Show(TLanguage.GetString((int)SecurityDeskID.ItemDeleted), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Information);
            Dispatcher.BeginInvoke(deletedMessageAction);
            Commands.Close.Execute(true, this);
        }

        /// <summary>
        /// Current entity updated event handler.
        /// </summary>
        private void OnCurrentEntityUpdated(object sender, EventArgs e)
        {
            // Only informs the user through a queued message. The edit stays open and nothing is
            // reloaded here.
            Action modifiedMessageAction = () => EmoMessageBox.Show(TLanguage.GetString((int)SecurityDeskID.ItemModified), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Information);
            Dispatcher.BeginInvoke(modifiedMessageAction);
        }

        /// <summary>
        /// Initialize the control with entity type.
        /// </summary>
        /// <param name="workspace">Workspace.</param>
        /// <param name="entityType">Entity type.</param>
        public void Initialize(IWorkspace workspace, EntityType entityType)
        {
            // A null workspace throws ArgumentNullException before any state changes.
            if (workspace == null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }
            Workspace = workspace;
            // The presenter is created first because InitializeResources reads its EntityType,
            // both tabs receive it, and SubscribePresenter attaches to it.
            Presenter = new CardholderCreatorPresenter(Workspace, entityType);
            InitializeResources();
            m_identityTab.Initialize(Workspace, Presenter);
            m_accessRightsTab.Initialize(Workspace, Presenter);
            m_imageSelector.Initialize(Workspace);

            SubscribePresenter();

            // Many extractors show the generic import text. Otherwise, when there are extractors,
            // the first one's name is shown. With none, the tooltip is left unchanged.
            if (Presenter.HasManyCardholderFieldsExtractors)
            {
                ImportToolTip = TLanguage.GetString((int)ID.Import);
            }
            else if (Presenter.HasCardholderFieldsExtractors)
            {
                if (Presenter.CardholderFieldsExtractors != null && Presenter.CardholderFieldsExtractors.Any())
                {
                    ImportToolTip = Presenter.CardholderFieldsExtractors[0].Name;
                }
            }

            m_credentialCreator.Initialize(Workspace);
            // SaveOnExit is turned off. Edits return through OnCredentialCreatorClosed, which
            // hands them to ReplaceCredential.
            m_credentialCreator.SaveOnExit = false;
            m_credentialCreator.Closed += OnCredentialCreatorClosed;
        }

        /// <summary>
        /// Reset the controls, clearing the watermarks.
        /// </summary>
        public void ResetControls()
        {
            m_accessRightsTab.ResetControls();
        }

        /// <summary>
        /// Loaded event handler.
        /// </summary>
        /// <param name="sender">Sender that initiated this event.</param>
        /// <param name="e">Arguments for this event.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Turns off clipping on the inner grid, then queues focus on the first-name box.
            m_innerGrid.ClipToBounds = false;
            SetInitialFocus();
        }

        /// <summary>
        /// Handles closing the creator.
        /// </summary>
        /// <param name="sender">Sender that initiated this event.</param>
        /// <param name="e">Arguments for this event.</param>
        private void OnCredentialCreatorClosed(object sender, CloseEventArgs e)
        {
            // The creator is hidden in every case.
            m_credentialCreator.Visibility = Visibility.Collapsed;

            // Only a positive result swaps the edited credential into the list. A cancel leaves
            // the list unchanged.
            if (e.Result)
            {
                Presenter.CredentialsPresenter.ReplaceCredential(m_modelBeingEdited, m_credentialCreator.Presenter.Credential);
            }

            m_modelBeingEdited = null;
        }

        /// <summary>
        /// Go over the credential model available to know if any of them is paper badge.
        /// </summary>
        private bool CanRequestCredential()
        {
            // Requesting a credential needs a credentials list, an enabled feature identified by a
            // fixed guid, and no paper badge in the list yet. A single paper badge is enough to
            // hide the request entry.
            if (Presenter == null || Presenter.CredentialsPresenter == null || Presenter.CredentialsPresenter.Items == null)
            {
                return false;
            }

            if (!Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable("b0587a28-8377-42c8-ace5-a6a115f55a10"))
            {
                return false;
            }

            foreach (CredentialModel credentialModel in Presenter.CredentialsPresenter.Items)
            {
                if (credentialModel.CredentialType == CredentialType.PaperBadge)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Set the initial string resources for the UI.
        /// </summary>
        private void InitializeResources()
        {
            int activityReportTextID = 0;

            SmallImage activityReportImage = SmallImage.None;

            // Entity types other than Cardholder and Visitor keep text ID 0 and SmallImage.None.
            switch (Presenter.EntityType)
            {
                case EntityType.Cardholder:
                    activityReportTextID = (int)SecurityDeskID.CardholderActivityReport;
                    activityReportImage = SmallImage.Reports_CardholderActivity;
                    break;
                case EntityType.Visitor:
                    activityReportTextID = (int)VisitorID.VisitorActivityReport;
                    activityReportImage = SmallImage.Reports_VisitorActivity;
                    break;
            }

            m_activityReportImage.Source = ImageProvider.GetImageSource(activityReportImage);
            m_activityReportText.Text = TLanguage.GetString(activityReportTextID);
            // The tooltip repeats the text, so it stays readable if the text is cut off.
            m_activityReportText.ToolTip = m_activityReportText.Text;
        }

        /// <summary>
        /// Retrieve the current allowed entry (add, modify owner) given the privileges of the user.
        /// </summary>
        private CardEntryControlType? RetrieveCurrentAllowedEntryType()
        {
            // Maps privileges to a mode. Add with ModifyOwner gives View. Add alone gives Add.
            // ModifyOwner alone gives Create. Neither gives null, and callers then show or create
            // no entry control.
            CardEntryControlType? operationMode = null;
            if (Presenter != null && Presenter.CredentialsPresenter != null)
            {
                bool canAdd = Presenter.CredentialsPresenter.UserPrivileges.Add.IsAllowed;
                bool canModifyOwner = Presenter.CredentialsPresenter.UserPrivileges.ModifyOwner.IsAllowed;

                if (canAdd)
                {
                    if (canModifyOwner)
                    {
                        operationMode = CardEntryControlType.View;
                    }
                    else
                    {
                        operationMode = CardEntryControlType.Add;
                    }
                }
                else if (canModifyOwner)
                {
                    operationMode = CardEntryControlType.Create;
                }
            }
            return operationMode;
        }

        /// <summary>
        /// Indicates if the entity is valid.
        /// </summary>
        private bool IsEntityValid(EntityModel entity, ref bool areCustomFieldsValid, ref bool isNameValid, ref bool isPartitionValid, ref bool isRangeValid, ref bool isVisitorEscortValid)
        {
            // Without a proxy or current user, every flag keeps the value the caller passed in,
            // and only their combination is returned.
            if (Workspace.Proxy != null && Workspace.Proxy.EntityManager.CurrentUser != null)
            {
                isNameValid = !string.IsNullOrEmpty(entity.Name);
                // Administrators pass with no partitions. Any other user needs at least one
                // partition on the entity.
                isPartitionValid = ((IBOPrivilegedEntity)Workspace.Proxy.EntityManager.CurrentUser).IsAdministrator || entity.Partitions.Count > 0;
                areCustomFieldsValid = entity.CustomFields != null && entity.CustomFields.IsValid();

                CardholderModel card = entity as CardholderModel;
                if (card != null)
                {
                    isRangeValid = card.IsRangeValid();
                    // A cardholder needs a non-empty name and at least one of first or last name.
                    isNameValid = isNameValid && (!string.IsNullOrEmpty(card.Firstname) || !string.IsNullOrEmpty(card.Lastname));
                }
                else
                {
                    // Entities that are not cardholders, such as credentials, are not
                    // range-checked.
                    isRangeValid = true;
                }

                VisitorModel visitor = entity as VisitorModel;
                if (visitor != null)
                {
                    // The escort flag changes only for visitors. Any other entity keeps the
                    // caller's value.
                    isVisitorEscortValid = visitor.IsVisitorEscortValid;
                }
            }
            // Custom field validity counts here, but it is not one of the flags that the
            // CanExecute handlers combine.
            return isNameValid && isPartitionValid && areCustomFieldsValid && isRangeValid && isVisitorEscortValid;
        }

        /// <summary>
        /// Build a string representation containing all the fields causing an error when their custom fields are not set.
        /// </summary>
        /// <returns></returns>
        private StringBuilder BuildInvalidFieldsDetails()
        {
            StringBuilder fields = new StringBuilder();

            // The cardholder section comes first, then the credential sections. An empty builder
            // means nothing is missing.
            List<TypedFieldItemValueBase> invalids = GetInvalidFields(Presenter.Cardholder);

            if (invalids.Count > 0)
            {
                fields.AppendLine(TLanguage.GetString((int)CardholderID.CardholderDetails) + ":");

                foreach (TypedFieldItemValueBase invalid in invalids)
                {
                    fields.AppendLine("- " + invalid.Name);
                }

                fields.AppendLine("");
                // The same list is reused for each credential, so it is emptied after every
                // section.
                invalids.Clear();
            }

            bool isCredentialsMessageAdded = false;
            foreach (CredentialModel credentialModel in Presenter.CredentialsPresenter.Items)
            {
                invalids.AddRange(GetInvalidFields(credentialModel));

                if (invalids.Count > 0)
                {
                    if (!isCredentialsMessageAdded)
                    {
                        isCredentialsMessageAdded = true;
                        // The credentials heading is written once, before the first credential
                        // that has invalid fields.
                        fields.AppendLine(TLanguage.GetString((int)CredentialID.Credentials) + ":");
                    }

                    // For example, a credential named "Card A" with one invalid field "Badge" adds
                    // " Card A" and then " - Badge".
                    fields.AppendLine(" " + credentialModel.Name);

                    foreach (TypedFieldItemValueBase invalid in invalids)
                    {
                        fields.AppendLine(" - " + invalid.Name);
                    }

                    invalids.Clear();
                }
            }

            return fields;
        }

        /// <summary>
        /// Retrieve the list of invalid custom fields, if any, from an entity. Will also return invalid fields that are exposed from sub-models, such as area rule custom fields.
        /// </summary>
        /// <param name="model">The model to verify if there's invalid custom fields.</param>
        /// <returns>A list of invalid custom fields beloning to the entity.</returns>
        private List<TypedFieldItemValueBase> GetInvalidFields(EntityModel  model)
        {
            List<TypedFieldItemValueBase> invalidFieldsList = new List<TypedFieldItemValueBase>();

            // A model without custom fields returns an empty list.
            if (model.CustomFields != null)
            { 
                foreach (TypedFieldItemValueBase typeFieldItemValue in model.CustomFields.CustomFieldItems)
                {
                    // Each field is judged by its own IsValueValid, and the failing ones are kept
                    // in their original order.
                    if (!typeFieldItemValue.IsValueValid())
                    {
                        invalidFieldsList.Add(typeFieldItemValue);
                    }
                }
            }

            return invalidFieldsList;
        }

        /// <summary>
        /// Subscribe to events of the UI presenter
        /// </summary>
        private void SubscribePresenter()
        {
            if (Presenter != null)
            {
                // UnsubscribePresenter removes these same three handlers, so the two methods must
                // stay in step.
                Presenter.ProxyDeletedCurrentCardholder += OnCurrentEntityDeleted;
                Presenter.ProxyUpdatedCurrentCardholder += OnCurrentEntityUpdated;
                Presenter.EntityChanged += OnCardholderChanged;
            }
        }

        /// <summary>
        /// Unsubscribe to events of the UI presenter
        /// </summary>
        private void UnsubscribePresenter()
        {
            if (Presenter != null)
            {
                Presenter.ProxyDeletedCurrentCardholder -= OnCurrentEntityDeleted;
                Presenter.ProxyUpdatedCurrentCardholder -= OnCurrentEntityUpdated;
                Presenter.EntityChanged -= OnCardholderChanged;
            }
        }

        /// <summary>
        /// Handler for Popup background click, it is used to forbid users to click on controls that are not part of the popup.
        /// </summary>
        /// <param name="sender">Sender that initiated this event</param>
        /// <param name="e">Event Arguments.</param>
        private void OnBackgroundMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A click on the background outside the popup runs Close, which may prompt to save.
            Commands.Close.Execute(null, this);
            e.Handled = true;
        }

        /// <summary>
        /// Handles a mouse-down event on the popup, to prevent it from propagating to the outer border.
        /// </summary>
        /// <param name="sender">Sender that initiated this event.</param>
        /// <param name="e">Agruments for this event.</param>
        private void OnPopupMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the click handled keeps it from reaching OnBackgroundMouseDown on the outer
            // border, which would close the control.
            e.Handled = true;
        }

        /// <summary>
        /// Sets the keyboard focus on the name fields.
        /// </summary>
        /// <remarks>
        /// Can't set initial focus because Reset() would sometimes fail, because the control would not be fully loaded at this moment.
        /// </remarks>
        internal void SetInitialFocus()
        {
            Action setInitialFocus = () =>
            {
                Keyboard.Focus(m_tbFirstName);

                if (!string.IsNullOrEmpty(m_tbFirstName.Text))
                {
                    m_tbFirstName.SelectAll();
                }
            };

            // Queued at Input priority, so focus is set after the pending layout work. Existing
            // text is selected so that typing replaces it.
            Dispatcher.BeginInvoke(setInitialFocus, DispatcherPriority.Input);

        }

        /// <summary>
        /// Validation of the card (name, credentials, etc.)
        /// </summary>
        private string Validate(out bool isNameValid, out bool isPartitionValid, out bool isEmailValid, out bool isRangeValid, out bool isVisitorEscortValid)
        {
            string errorMsg = string.Empty;
            // Name and partition start false, and the other flags start true. When IsEntityValid
            // finds no proxy or current user, these defaults are what the callers see.
            isNameValid = false;
            isPartitionValid = false;
            isEmailValid = true;
            isRangeValid = true;
            isVisitorEscortValid = true;

            // Passed to IsEntityValid as the custom-field flag, then combined with each
            // credential's result.
            bool isCustomFieldValid = false;
            bool isValid = IsEntityValid(Presenter.Cardholder, ref isCustomFieldValid, ref isNameValid, ref isPartitionValid, ref isRangeValid, ref isVisitorEscortValid);
            bool isCredentialValid = true;

            foreach (CredentialModel credentialModel in Presenter.CredentialsPresenter.Items)
            {
                bool isCfCredentialValid = false;
                bool isNameCredentialValid = false;
                bool isPartitionCredentialValid = false;
                bool isRangeCredentialValid = true;
                bool isEscortValid = true;

                // Each credential goes through the same checks as the entity. One credential with
                // an empty name or no partition turns the overall name or partition flag false.
                // Each credential's escort result is discarded.
                isCredentialValid &= IsEntityValid(credentialModel, ref isCfCredentialValid, ref isNameCredentialValid, ref isPartitionCredentialValid, ref isRangeCredentialValid, ref isEscortValid);
                isNameValid = isNameValid && isNameCredentialValid;
                isPartitionValid = isPartitionValid && isPartitionCredentialValid;
                isCustomFieldValid = isCustomFieldValid && isCfCredentialValid;
                isRangeValid = isRangeValid && isRangeCredentialValid;
            }

            // An empty email counts as valid. Only a non-empty address is checked by
            // EmailValidator.
            string email = Presenter.Cardholder.Email;
            if (!string.IsNullOrEmpty(email))
            {
                isEmailValid = EmailValidator.IsValid(email);
            }

            // Message priority: the cardholder's error for an invalid entity, then the fixed email
            // text, then the credentials presenter's error, then the cardholder's error when it is
            // dirty. Otherwise the message is empty.
            if (!isValid)
            {
                errorMsg = Presenter.Cardholder.ErrorMessage;
            }
            else if (!isEmailValid)
            {
                errorMsg = TLanguage.GetString(4759);
            }
            else if (!isCredentialValid)
            {
                errorMsg = Presenter.CredentialsPresenter.ErrorMessage;
            }
            else if (Presenter.Cardholder.IsDirty)
            {
                errorMsg = Presenter.Cardholder.ErrorMessage;
            }

            return errorMsg;
        }
    }
        #endregion Methods
}
