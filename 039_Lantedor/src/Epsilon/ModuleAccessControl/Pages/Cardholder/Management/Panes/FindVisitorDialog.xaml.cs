/*
 * A modal window that identifies a cardholder or visitor from a card presented at a reader. The
 * constructor asks the credential management service for its default card reader entry control,
 * sets it to credential mode and read-only, hosts it in the window and subscribes to its
 * CredentialRetrieved event. Each retrieved credential is resolved to its owning cardholder, which
 * must match the presenter's entity type; a match fills Entity and Cardholder and closes the
 * window, otherwise the window stays open and Message explains why. CloseDialog derives
 * DialogResult from Entity, and Dispose detaches the handler before disposing the control.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using Lantedor.Platform.Windows.Controls.Model;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls.CustomWindow;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Cardholder.Management.Panes
{
    /// <summary>
    /// Interaction logic for FindVisitorDialog.xaml
    /// </summary>
    public partial class FindVisitorDialog : CustomWindow
    {
        /// <summary>
        /// Stays null when the service or its default reader control is unavailable, so every use
        /// of it checks for null first.
        /// </summary>
        private readonly ICredentialEntryControl m_credentialEntryControl;

        /// <summary>
        /// Makes the cleanup in Dispose run at most once, even if Dispose is called several times.
        /// </summary>
        private bool m_disposed;

        #region Cardholder Property

        /// <summary>
        /// Property Cardholder of type CardholderModel
        /// </summary>
        public static readonly DependencyProperty CardholderProperty =
            DependencyProperty.Register(nameof(Cardholder), typeof(CardholderModel), typeof(FindVisitorDialog));

        /// <summary>
        /// Gets or sets the Cardholder dependency property
        /// </summary>
        public CardholderModel Cardholder
        {
            get { return (CardholderModel)GetValue(CardholderProperty); }
            set { SetValue(CardholderProperty, value); }
        }

        #endregion Cardholder Property

        #region Entity Property

        /// <summary>
        /// Gets or sets the Entity property
        /// </summary>
        public Guid Entity { get; private set; }

        #endregion Entity Property

        #region Message Dependency Property

        /// <summary>
        /// Property Message of type String
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register(nameof(Message), typeof(string), typeof(FindVisitorDialog));

        /// <summary>
        /// Gets or sets the Message property
        /// </summary>
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        #endregion Message Dependency Property

        #region Presenter Dependency Property

        /// <summary>
        /// Property Presenter of type EntityPagePresenter
        /// </summary>
        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register(nameof(Presenter), typeof(EntityPagePresenter), typeof(FindVisitorDialog));

        /// <summary>
        /// Gets or sets the Presenter dependency property
        /// </summary>
        public EntityPagePresenter Presenter
        {
            get { return (EntityPagePresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        #endregion Presenter Dependency Property

        #region Workspace Property

        /// <summary>
        /// Gets or sets the Workspace property
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        #endregion Workspace Property

        #region Constructor Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="FindVisitorDialog"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="presenter">The presenter.</param>
        public FindVisitorDialog(IWorkspace workspace, EntityPagePresenter presenter)
        {
            InitializeComponent();
            Workspace = workspace;
            Presenter = presenter;
            // Must run after Presenter is assigned, because the title is built from
            // Presenter.EntityType.
            InitializeResources();

            // The service lookup needs the Lantedor.Workspace.IWorkspace view of the same
            // workspace; without the service there is no reader control and no card can be
            // presented.
            var credentialManagementService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<ICredentialManagementService>();
            if (credentialManagementService != null)
            {
                m_credentialEntryControl = credentialManagementService.GetDefaultCardReaderEntryControl();
                if (m_credentialEntryControl != null)
                {
                    // The control is configured before it is placed in the window and before the
                    // handler is attached.
                    m_credentialEntryControl.OperationMode = CardEntryControlType.Credential;
                    m_credentialEntryControl.ReadOnlyMode = true;
                    m_cardReaderControl.Content = m_credentialEntryControl;
                    SubscribeCardReaderControl();
                }
            }
        }

        #endregion Constructor Methods

        #region Public Methods

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first; the cleanup below runs only for an explicit
            // dispose.
            base.Dispose(disposing);
            if (disposing && !m_disposed)
            {
                m_disposed = true;
                // The handler is removed before the control is disposed, so the control no longer
                // refers back to this window.
                UnsubscribeCardReaderControl();

                if (m_credentialEntryControl != null)
                {
                    m_credentialEntryControl.Dispose();
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void OnButtonCloseClicked(object sender, RoutedEventArgs e)
        {
            CloseDialog();
        }

        /// <summary>
        /// Resolves the presented credential to a matching cardholder; for example, a credential
        /// owned by a visitor, read on a Cardholder page, is rejected by the IsVisitor check, so
        /// the window stays open and shows the credential name.
        /// </summary>
        private void OnCredentialEntryControl_CredentialRetrieved(object sender, CredentialEntryEventArgs e)
        {
            // Cleared first, so a failed read never leaves the result of an earlier read behind.
            Entity = Guid.Empty;

            IBOCredential credential = null;
            // A new credential entry has no stored entity to look up and falls through to the
            // generic message.
            if (!e.CredentialEntry.IsNew)
            {
                credential = Workspace.Proxy.EntityManager.GetEntity<IBOCredential>(e.CredentialEntry.Entity);
                if (credential != null)
                {
                    // The owner's Guid; Guid.Empty when the credential has no cardholder, which is
                    // also treated as a failed read.
                    Entity = credential.Cardholder;
                    if (Entity != Guid.Empty)
                    {
                        IBOCardholder boCardholder = null;
                        // A Visitor page accepts only visitors, a Cardholder page only non-visitor
                        // cardholders; any other entity type leaves boCardholder null.
                        if (Presenter.EntityType == EntityType.Visitor)
                        {
                            boCardholder = Workspace.Proxy.EntityManager.GetEntity<IBOVisitor>(Entity);
                        }
                        else if (Presenter.EntityType == EntityType.Cardholder)
                        {
                            boCardholder = Workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(Entity);
                            if (boCardholder != null && boCardholder.IsVisitor)
                            {
                                boCardholder = null;
                            }
                        }

                        if (boCardholder != null)
                        {
                            // The model is initialized for the found entity before closing, and
                            // DialogResult becomes true because Entity is set.
                            var model = new CardholderModel(Workspace);
                            model.Initialize(Entity);
                            Cardholder = model;
                            CloseDialog();
                            return;
                        }
                    }
                }
            }
            // Every unsuccessful path ends here, so both outputs are cleared together.
            Entity = Guid.Empty;
            Cardholder = null;

            // A known credential with no acceptable owner gets a message naming it, with the first
            // line chosen by entity type; an unknown or new credential gets a generic message.
            if (credential != null)

            {
                Message = string.Format("{0}:\n\n{1}",
                    Presenter.EntityType == EntityType.Visitor ? TLanguage.GetString(10869) : TLanguage.GetString(10870),
                    credential.Name);
            }
            else
            {
                Message = TLanguage.GetString(4148);
            }
        }

        private void CloseDialog()
        {
            // True only when a matching cardholder was stored, so closing with the button after
            // failed reads returns false.
            DialogResult = Entity != Guid.Empty;
            Close();
        }

        private void InitializeResources()
        {
            // The title fills resource 4494 with the localized name of the presenter's entity
            // type.
            Title = string.Format(TLanguage.GetString(4494),
                TLanguage.GetString(GlobalTypes.GetEntityDefinition(Presenter.EntityType).NameResourceID));

            // Initial message, replaced by the credential handler after a failed read.
            Message = TLanguage.GetString(4524);
        }

        private void SubscribeCardReaderControl()
        {
            // The control is absent when the service provided none, so there is nothing to
            // subscribe to.
            if (m_credentialEntryControl != null)
            {
                m_credentialEntryControl.CredentialRetrieved += OnCredentialEntryControl_CredentialRetrieved;
            }
        }

        private void UnsubscribeCardReaderControl()
        {
            // Matches the null check in SubscribeCardReaderControl, so Dispose works even when no
            // control was created.
            if (m_credentialEntryControl != null)
            {
                m_credentialEntryControl.CredentialRetrieved -= OnCredentialEntryControl_CredentialRetrieved;
            }
        }

        #endregion Private Methods
    }
}
