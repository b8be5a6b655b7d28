namespace Lantedor.Epsilon.ModuleAccessControl.Controls.Badges
{
    #region Using Directives

    using Lantedor.AccessControl.Windows.Controls.Credentials;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Windows.Controls.SurfaceEditor.Badge;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    #endregion Using Directives

    /// <summary>
    /// Interaction logic for BadgeSelector.xaml
    /// </summary>
    public partial class BadgeSelector : UserControl, IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets or sets the badge template.
        /// </summary>
        /// <value>
        /// The badge template.
        /// </value>
        public Guid BadgeTemplate
        {
            // Setting a different value runs OnPropertyBadgeTemplateChanged, which reloads the
            // designer. Guid.Empty is the cleared state that RefreshData and the Clear menu item
            // assign.
            get { return (Guid)GetValue(BadgeTemplateProperty); }
            set { SetValue(BadgeTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the cardholder.
        /// </summary>
        /// <value>The cardholder.</value>
        public CardholderModel Cardholder
        {
            get { return (CardholderModel)GetValue(CardholderProperty); }
            set { SetValue(CardholderProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show badge].
        /// </summary>
        /// <value><c>true</c> if [show badge]; otherwise, <c>false</c>.</value>
        public bool ShowBadge
        {
            // This is a plain field rather than a dependency property. The setter refreshes only
            // when the value actually changes, so assigning the same value does not reload the
            // designer.
            get { return m_showBadge; }
            set
            {
                if (m_showBadge != value)
                {
                    m_showBadge = value;
                    this.RefreshBadge();
                }
            }
        }

        /// <summary>
        /// Gets or sets the credential.
        /// </summary>
        /// <value>
        /// The credential.
        /// </value>
        public CredentialModel Credential
        {
            get { return (CredentialModel)GetValue(CredentialProperty); }
            set { SetValue(CredentialProperty, value); }
        }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        /// <value>The workspace.</value>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the model factory.
        /// </summary>
        /// <value>The model factory.</value>
        private AccessControlModelFactory ModelFactory { get; set; }

        #endregion Properties

        #region Events

        /// <summary>
        /// Occurs when the badge changed.
        /// </summary>
        public event EventHandler BadgeChanged;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BadgeSelector"/> class.
        /// </summary>
        public BadgeSelector()
        {
            // This must run before the name scope is copied, because m_contextMenu is created by
            // InitializeComponent.
            this.InitializeComponent();

            // Cannot walk along the logical tree because the context items are created using the visual parent instead
            // of the logical parent, so force both to be the same.
            NameScope.SetNameScope(m_contextMenu, NameScope.GetNameScope(this));
        }

        #endregion Constructors

        #region Methods

        #region IDispose Implementation

        /// <summary>
        /// Releases all the resources used by this object.
        /// </summary>
        public void Dispose()
        {
            // After disposal the designer field is null, so RefreshBadge does nothing, GetDocument
            // returns null and a second Dispose is a no-op.
            if (m_badgeDesigner != null)
            {
                m_badgeDesigner.Dispose();
                m_badgeDesigner = null;
            }
        }

        #endregion IDispose Implementation

        /// <summary>
        /// Occurs when the show badge property changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        protected static void OnPropertyShowBadgeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BadgeSelector control = d as BadgeSelector;
            if (control != null)
            {
                control.RefreshBadge();
            }
        }

        /// <summary>
        /// Occurs when the badge template property changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        protected static void OnPropertyBadgeTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BadgeSelector control = d as BadgeSelector;
            if (control != null)
            {
                control.RefreshBadge();
            }
        }

        /// <summary>
        /// Occurs when the credential property changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        protected static void OnPropertyCredentialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BadgeSelector control = d as BadgeSelector;
            if (control != null)
            {
                control.RefreshData();
            }
        }

        /// <summary>
        /// Called when [badge click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnBadgeClick(object sender, RoutedEventArgs e)
        {
            using (EntityBrowserDlg dlg = new EntityBrowserDlg())
            {
                // The badge is revealed before the dialog opens so the picked template is
                // displayed once it is set.
                if (m_viewboxBadge.Visibility != Visibility.Visible)
                {
                    this.ShowBadge = true;
                }

                dlg.Initialize(this.Workspace);
                dlg.AllowSynchronizedEntities = true;
                dlg.EntityTypes.Add(EntityType.BadgeTemplate, Array.Empty<byte>());
                dlg.SelectionMode = SelectionMode.Single;
                bool? result = dlg.ShowDialog();
                // Cancel, a null result, or anything other than exactly one selection leaves the
                // template unchanged and raises no BadgeChanged.
                if (result.HasValue && result.Value && (dlg.SelectedEntities.Count == 1))
                {
                    this.BadgeTemplate = dlg.SelectedEntities[0];
                    if (this.BadgeChanged != null)
                    {
                        // Listeners receive null event args, so handlers must not read them.
                        this.BadgeChanged(this, null);
                    }
                }
            }
            // The click is marked handled so it stops routing to parent elements.
            e.Handled = true;
        }

        /// <summary>
        /// Called when [clear badge click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnClearBadgeClick(object sender, RoutedEventArgs e)
        {
            this.BadgeTemplate = Guid.Empty;
            // This is raised unconditionally, even when the template was already empty.
            if (this.BadgeChanged != null)
            {
                this.BadgeChanged(this, null);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Gets the document.
        /// </summary>
        /// <returns>A new <see cref="System.Windows.Documents.FixedDocument"/> based on the user selection.</returns>
        public System.Windows.Documents.FixedDocument GetDocument()
        {
            // This is a two-step contract. While the badge is hidden, the first call only reveals
            // it and returns null, so callers must call again to get a document. Null is also
            // returned after Dispose.
            if (m_badgeDesigner != null)
            {
                if (m_viewboxBadge.Visibility != Visibility.Visible)
                {
                    this.ShowBadge = true;
                    return null;
                }
                else
                {
                    return m_badgeDesigner.GetDocument();
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Initializes the control using the provided workspace tab.
        /// </summary>
        /// <param name="workspace">The workspace tab to be used for localization and report generation.</param>
        public void Initialize(IWorkspace workspace)
        {
            // A workspace is required. Until one is supplied, RefreshBadge loads nothing and
            // RefreshData skips all entity lookups.
            Lantedor.Guard.ArgumentNotNull(workspace, "workspace");
            this.Workspace = workspace;

            // Only call initialize when not in design mode.
            if (m_badgeDesigner != null)
            {
                m_badgeDesigner.Initialize(this.Workspace);
            }
            // This reloads from the current Credential, which overwrites any BadgeTemplate set
            // before initialization.
            this.RefreshData();
        }

        /// <summary>
        /// Refreshes the badge.
        /// </summary>
        private void RefreshBadge()
        {
            if (m_badgeDesigner == null || this.Workspace == null)
                return;
            // A null result shows the undefined-badge image and hides the context menu, so Clear
            // is only offered for a badge that resolved.
            var badge = this.Workspace.Proxy.EntityManager.GetEntity<IBOBadge>(this.BadgeTemplate);

            if (badge != null)
            {
                if (this.ShowBadge)
                {
                    m_viewboxBadge.Visibility = Visibility.Visible;
                }
                else
                {
                    m_viewboxBadge.Visibility = Visibility.Collapsed;
                }

                m_contextMenu.Visibility = Visibility.Visible;
                m_imageUndefinedBadge.Visibility = Visibility.Collapsed;
            }
            else
            {
                m_viewboxBadge.Visibility = Visibility.Collapsed;
                m_contextMenu.Visibility = Visibility.Collapsed;
                m_imageUndefinedBadge.Visibility = Visibility.Visible;
            }

            // The designer always receives the result, null included, so a previously loaded badge
            // is not kept once the template is cleared or cannot be found.
            m_badgeDesigner.Badge = badge;
            m_badgeDesigner.Load();
        }

        /// <summary>
        /// Refreshes the data.
        /// </summary>
        private void RefreshData()
        {
            // The template is reset first so a previous credential's template never lingers when
            // the new credential is null or no workspace is set. The later assignment triggers a
            // second refresh only if the value differs.
            this.BadgeTemplate = Guid.Empty;
            if (this.Credential == null)
            {
                this.Cardholder = null;
            }
            else
            {
                // Without a workspace, Cardholder and ShowBadge keep their previous values and the
                // template stays empty.
                if (this.Workspace != null)
                {
                    var cardholderEntity = this.Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(this.Credential.Cardholder);

                    if (cardholderEntity == null)
                    {
                        this.Cardholder = null;
                    }
                    else
                    {
                        // The factory is created once on first use and then reused. It stays bound
                        // to the workspace present at that time.
                        if (this.ModelFactory == null)
                        {
                            this.ModelFactory = new AccessControlModelFactory(this.Workspace);
                        }
                        // The cast yields null when the factory returns something other than a
                        // CardholderModel. The ShowBadge default below then treats the badge as
                        // shown.
                        var cardholderModel = this.ModelFactory.GetModel(cardholderEntity.Type, cardholderEntity.EntityGuid) as CardholderModel;
                        this.Cardholder = cardholderModel;
                    }

                    //Set the badge template to display
                    this.BadgeTemplate = this.Credential.LastSelectedBadgeTemplate;

                    //Refresh if we need to show the badge
                    //If the setting for the credential is set, use it. Otherwise show it by default,
                    //unless the cardholder has 5 credentials or more. We don't want to show it because of space limitation.
                    this.ShowBadge = this.Credential.ShowBadge ?? (this.Cardholder == null || this.Cardholder.Credentials.Count < 5);
                }
            }
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Identifies the <see cref="BadgeTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BadgeTemplateProperty =
            DependencyProperty.Register("BadgeTemplate", typeof(Guid), typeof(BadgeSelector),
            new UIPropertyMetadata(Guid.Empty, new PropertyChangedCallback(OnPropertyBadgeTemplateChanged)));

        /// <summary>
        /// Identifies the <see cref="Cardholder"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CardholderProperty =
            DependencyProperty.Register("Cardholder", typeof(CardholderModel), typeof(BadgeSelector));

        /// <summary>
        /// Identifies the <see cref="Credential"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CredentialProperty =
            DependencyProperty.Register("Credential", typeof(CredentialModel), typeof(BadgeSelector),
            new UIPropertyMetadata(null, new PropertyChangedCallback(OnPropertyCredentialChanged)));

        /// <summary>
        /// Whether or not the badge is shown.
        /// </summary>
        private bool m_showBadge;

        #endregion Fields
    }
}
