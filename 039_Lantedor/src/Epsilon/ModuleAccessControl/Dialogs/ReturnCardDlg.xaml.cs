/*
 * Dialog for returning a lost or stolen card: the user presents two cards at a read-only reader,
 * and each read is sorted by access status. A lost or stolen card becomes the returned credential
 * and fills the Cardholder display. Any other known card becomes the temporary card. The swap
 * command is enabled only once both slots are filled, in either read order. It then checks that
 * both cards share a cardholder, unlinks the temporary card, restores the returned card's status
 * and expiration mode, and saves through the entity manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.ClassMembers;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Interaction logic for ReturnCardDlg.xaml
    /// </summary>
    public partial class ReturnCardDlg
    {
        #region Constants
        /// <summary>
        /// Identifies the <see cref="Cardholder"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CardholderProperty =
            DependencyProperty.Register(
            "Cardholder",
            typeof(CardholderModel),
            typeof(ReturnCardDlg)
        );

        /// <summary>
        /// Identifies the <see cref="Message"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register(
            "Message",
            typeof(string),
            typeof(ReturnCardDlg)
        );

        /// <summary>
        /// Identifies the <see cref="TemporaryCard"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TemporaryCardProperty =
            DependencyProperty.Register(
            "TemporaryCard",
            typeof(CredentialModel),
            typeof(ReturnCardDlg)
        );

        /// <summary>
        /// Swaps Card
        /// </summary>
        public static readonly RoutedCommand SwapCardCommand = new RoutedCommand();
        #endregion

        #region Fields
        /// <summary>
        /// Reader control obtained from the credential management service; it stays null when that
        /// service or control is unavailable, in which case no card is ever read and the swap never
        /// enables.
        /// </summary>
        private readonly ICredentialEntryControl m_credentialEntryControl;
        /// <summary>
        /// Set only by the read handler for a lost or stolen card; a later such read replaces it.
        /// </summary>
        private IBOCredential m_returnedCredential;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the cardholder of the returned credential.
        /// </summary>
        public CardholderModel Cardholder
        {
            get { return (CardholderModel)GetValue(CardholderProperty); }
            set { SetValue(CardholderProperty, value); }
        }

        /// <summary>
        /// Gets the error message to display.
        /// </summary>
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the temporary card model to unlink when the returned card is restored.
        /// </summary>
        public CredentialModel TemporaryCard
        {
            get { return (CredentialModel)GetValue(TemporaryCardProperty); }
            set { SetValue(TemporaryCardProperty, value); }
        }
        #endregion

        #region CTors
        /// <summary>
        /// Constructs a new instance of the ReturnCardDlg class.
        /// </summary>
        /// <param name="workspace">The current workspace.</param>
        public ReturnCardDlg(IWorkspace workspace)
        {
            // Called before any other step with the workspace that the later steps read through
            // Workspace and Proxy.
            base.Initialize(workspace);

            //Initialize UI.
            InitializeComponent();

            //Need to initialize the WorkspaceConverter with the workspace
            //since the     DS editor isn't instantiated by a SDK instance.
            WorkspaceConverter entityNameConverter = Resources["EntityToNameConverter"] as WorkspaceConverter;

            // The converter is looked up by key in the dialog's resources and is skipped when it
            // is missing or of another type.
            if (entityNameConverter != null)
            {
                entityNameConverter.Initialize(workspace);
            }

            // The service and its default reader control are both optional; every later use of the
            // control checks for null.
            var credentialManagementService = Workspace.Services.Get<ICredentialManagementService>();
            if (credentialManagementService != null)
            {
                //Load "Card Entry" control.
                m_credentialEntryControl = credentialManagementService.GetDefaultCardReaderEntryControl();
                // The read handler is attached only after the control is placed and configured, so
                // reads reach a dialog that is already set up.
                if (m_credentialEntryControl != null)
                {
                    m_cardReaderControl.Content = m_credentialEntryControl;
                    m_credentialEntryControl.ReadOnlyMode = true;
                    m_credentialEntryControl.OperationMode = CardEntryControlType.WaitingToActivateNewCredentialMode;
                    SubscribeCardReaderControl();
                }
            }

            // Layout follows the direction of the current UI language.
            FlowDirection = TLanguage.CultureFlowDirection;
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Releases unmanaged and, optionally, managed resources.
        /// </summary>
        /// <param name="disposing"><c>True</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The handler is detached before the control is disposed, so the dialog no longer
            // receives its events.
            if (disposing)
            {
                UnsubscribeCardReaderControl();
                if (m_credentialEntryControl != null)
                {
                    m_credentialEntryControl.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Events
        private void OnClose_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A false result tells the caller that no exchange was saved.
            DialogResult = false;
            Close();
        }

        private void OnCredentialEntryControl_CredentialRetrieved(object sender, CredentialEntryEventArgs e)
        {
            // A card unknown to the database sets the message and also shows a warning box; it
            // fills neither slot.
            if (e.CredentialEntry.IsNew)
            {
                Message = TLanguage.GetString(Tags.RetrievedCredentialNotInDatabase);
                EmoMessageBox.Show(TLanguage.GetString(Tags.ActivateCredential), Message, TLanguage.GetString(Tags.Ok), EmoMessageBoxImage.Warning);
            }
            else
            {
                var credential = Proxy.EntityManager.GetEntity<IBOCredential>(e.CredentialEntry.Entity);

                // An entity that cannot be loaded only sets the message and returns before the
                // command requery below.
                if (credential == null)
                {
                    Message = TLanguage.GetString(Tags.RetrievedCredentialNotInDatabase);
                    return;
                }

                // Lost or stolen status is what marks a card as the one being returned; any other
                // status marks it as the temporary card.
                if (credential.AccessStatus == AccessStatus.Stolen || credential.AccessStatus == AccessStatus.Lost)
                {
                    m_returnedCredential = credential;
                    var associatedCardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(credential.Cardholder);
                    if (associatedCardholder != null)
                    {
                        CardholderModel cardholder = new CardholderModel(Workspace);
                        cardholder.Initialize(associatedCardholder.EntityGuid);
                        Cardholder = cardholder;
                    }
                    else
                    {
                        // A credential with no cardholder entity is shown under a localized
                        // anonymous name with a generic user picture.
                        CardholderModel anonymousCardholder = new CardholderModel(Workspace);
                        anonymousCardholder.Name = TLanguage.GetString(Tags.Anonymous);
                        anonymousCardholder.Firstname = anonymousCardholder.Name;
                        anonymousCardholder.Picture = (System.Windows.Media.Imaging.BitmapSource)ImageProvider.GetImageSource(Images.LargeImage.User);
                        Cardholder = anonymousCardholder;
                    }
                }
                else
                {
                    CredentialModel temporaryCard = new CredentialModel(Workspace);
                    temporaryCard.Initialize(credential.EntityGuid);
                    TemporaryCard = temporaryCard;
                }
            }
            // Forces WPF to re-evaluate CanExecute so the swap button reflects the newly filled
            // slot.
            CommandManager.InvalidateRequerySuggested();
        }

        private void OnSwapCard_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both reads must have happened; Handled stops the query from routing further.
            e.CanExecute = m_returnedCredential != null && TemporaryCard != null;
            e.Handled = true;
        }

        private void OnSwapCard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The exchange is refused when the two cards belong to different cardholders; nothing
            // is modified in that case.
            if (TemporaryCard.Cardholder != m_returnedCredential.Cardholder)
            {
                EmoMessageBox.Show(TLanguage.GetString(Tags.DifferentCardholder), string.Empty, TLanguage.GetString(Tags.Ok), EmoMessageBoxImage.Warning);
                return;
            }

            // Clears the cardholder on the temporary card's underlying entity, which unlinks it
            // from its holder.
            TemporaryCard.ToEntity().Cardholder = Guid.Empty;

            // Restoring the status to None takes the returned card out of its lost or stolen
            // state.
            m_returnedCredential.AccessStatus = AccessStatus.None;

            // For a card from Active Directory, the override flag is cleared.
            if (m_returnedCredential.IsActiveDirectoryEntity)
            {
                m_returnedCredential.ActiveDirectoryOverride = false;
            }

            // Activation before expiration with a real end date selects the date mode; an
            // expiration at DateTime.MaxValue falls through to the duration check, and a duration
            // of 1 or less leaves the mode unchanged.
            if (m_returnedCredential.ActivationDate < m_returnedCredential.ExpirationDate && m_returnedCredential.ExpirationDate < DateTime.MaxValue)
            {
                m_returnedCredential.ExpirationMode = ExpirationMode.SpecifiedDate;
            }
            else if (m_returnedCredential.ExpirationDuration > 1)
            {
                m_returnedCredential.ExpirationMode = ExpirationMode.SelectedDuration;
            }

            // The changes above are saved only here; on success the dialog closes with a true
            // result.
            if (Proxy.EntityManager.UpdateDS())
            {
                EmoMessageBox.Show(TLanguage.GetString(Tags.CardExchangeOperationSuccess), string.Empty, TLanguage.GetString(Tags.Ok), EmoMessageBoxImage.Information);
                DialogResult = true;
                Close();
            }
            else
            {
                // On failure the dialog stays open, so the user can retry the swap or close.
                EmoMessageBox.Show(TLanguage.GetString(Tags.CardExchangeOperationFailure), string.Empty, TLanguage.GetString(Tags.Ok), EmoMessageBoxImage.Warning);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Only ever called from the constructor, and only after the reader control exists.
        /// </summary>
        private void SubscribeCardReaderControl()
        {
            if (m_credentialEntryControl != null)
            {
                m_credentialEntryControl.CredentialRetrieved += OnCredentialEntryControl_CredentialRetrieved;
            }
        }

        /// <summary>
        /// Detaches the read handler; it does nothing when no reader control was loaded.
        /// </summary>
        private void UnsubscribeCardReaderControl()
        {
            if (m_credentialEntryControl != null)
            {
                m_credentialEntryControl.CredentialRetrieved -= OnCredentialEntryControl_CredentialRetrieved;
            }
        }

        #endregion

    }
}
