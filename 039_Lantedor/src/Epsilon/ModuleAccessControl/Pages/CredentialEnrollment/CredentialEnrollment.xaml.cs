/*
 * Runs a WPF page for enrolling credentials in batches. The constructor creates a presenter, hooks
 * its batch-limit event, loads the markup and hooks the status/expiration control. Initialize must
 * then be called with a workspace: it sets up the partition and badge selectors and the presenter,
 * adds one tab per entry control the presenter supplies, and seeds the status/expiration control
 * from the presenter's credential template. Edits in that control are copied back into the
 * template, column header clicks sort the entry list through the presenter, and the remove command
 * deletes selected entries. CreateCredentials hands creation to the presenter, and Dispose
 * detaches events and disposes the presenter, tab controls, badge selector and status/expiration
 * control.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Pages.CredentialEnrollment
{
    using Lantedor.AccessControl.Interfaces.Services;
    using Lantedor.AccessControl.Windows.Controls.Credentials.StatusExpiration;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleAccessControl.Controls.Badges;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Platform.Windows.Controls.CustomFields;
    using Lantedor.Sentinel.Common.Interfaces.Credentials;
    using Lantedor.Sentinel.Credentials;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Windows.Controls;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// CredentialEnrollment
    /// </summary>
    public partial class CredentialEnrollment : Grid, IDisposable
    {
        #region Public Fields

        /// <summary>
        /// Remove credential command
        /// </summary>
        public static RoutedUICommand RemoveCredentialCommand = new RoutedUICommand("RemoveCredentialCommand", "RemoveCredentialCommand", typeof(CredentialEnrollment));

        #endregion Public Fields

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether this instance can create credentials.
        /// </summary>
        /// <value><c>true</c> if this instance can create credentials; otherwise, <c>false</c>.</value>
        public bool CanCreateCredentials
        {
            // CreateCredentials checks this before calling the presenter, so when it is false,
            // creation is skipped and no message is shown.
            get { return this.Presenter.CanCreateCredentials; }
        }

        /// <summary>
        /// Gets the credential error message
        /// </summary>
        public string CredentialErrorMessage
        {
            // Falls back to an empty string rather than null when the presenter has no template
            // yet, so a bound text shows nothing.
            get { return this.Presenter.CredentialTemplate != null ? this.Presenter.CredentialTemplate.ErrorMessage : string.Empty; }
        }

        /// <summary>
        /// Gets the presenter
        /// </summary>
        public CredentialEnrollmentPresenter Presenter { get; private set; }

        #endregion Public Properties

        #region Private Fields

        // Column sorting
        private GridViewColumnHeader m_lastColumnClicked = null;

        /// <summary>
        /// Paired with m_lastColumnClicked to flip direction on repeated clicks. Because
        /// m_lastColumnClicked starts null, the first click on any header sorts ascending whatever
        /// this starting value is.
        /// </summary>
        private ListSortDirection m_lastDirection = ListSortDirection.Descending;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialEnrollment"/> class.
        /// </summary>
        public CredentialEnrollment()
        {
            // The presenter must exist before SubscribeToPresenter runs, since that method does
            // nothing when Presenter is null.
            this.Presenter = new CredentialEnrollmentPresenter();

            // The command is static, so every constructed instance adds another Delete gesture to
            // the same shared command.
            RemoveCredentialCommand.InputGestures.Add(new KeyGesture(Key.Delete));

            this.SubscribeToPresenter();

            this.InitializeComponent();

            // Runs after InitializeComponent because m_statusExpirationControl is filled when the
            // markup loads. Before that the field is null, the type test fails and no handler is
            // attached.
            this.SubscribeStatusExpirationControl();
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public void Dispose()
        {
            // The presenter event is detached before Presenter.Dispose, so the batch-limit handler
            // is removed while the presenter is still usable.
            this.CommandBindings.Clear();
            this.UnsubscribeFromPresenter();
            this.Presenter.Dispose();

            // Only tab contents that implement ICredentialEntryControl are disposed; these are the
            // controls PopulateBatchEntryControls placed in the tabs.
            foreach (TabItem tabItem in this.m_tabControlCreationEntry.Items)
            {
                var entryControl = tabItem.Content as ICredentialEntryControl;
                if (entryControl != null)
                {
                    entryControl.Dispose();
                }
            }

            // Nulling each field after disposal means these two blocks run at most once even if
            // Dispose is called again.
            if (this.m_badgeTemplateSelector != null)
            {
                this.m_badgeTemplateSelector.Dispose();
                this.m_badgeTemplateSelector = null;
            }
            if (this.m_statusExpirationControl != null)
            {
                // Must run before the field is nulled, because UnsubscribeStatusExpirationControl
                // reads the field and skips the removal when it is null.
                this.UnsubscribeStatusExpirationControl();
                this.m_statusExpirationControl.Dispose();
                this.m_statusExpirationControl = null;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void OnCommandRemoveCredential_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enables the command, and so the Delete key, only while at least one row is selected.
            e.CanExecute = this.m_listViewCredentials.SelectedItems.Count > 0;
        }

        private void OnCommandRemoveCredential_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Make a copy of the selected items
            var selectedItems = new object[this.m_listViewCredentials.SelectedItems.Count];
            // Iterating a copy instead of SelectedItems keeps the loop stable if removing an entry
            // changes the selection.
            this.m_listViewCredentials.SelectedItems.CopyTo(selectedItems, 0);

            // Remove each selected item
            foreach (CredentialEntryItem item in selectedItems)
            {
                // The foreach casts each selected object to CredentialEntryItem, so a list item of
                // any other type would throw InvalidCastException here.
                this.Presenter.RemoveEntry(item);
            }
        }

        /// <summary>
        /// Handler called when a column has been clicked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnGridViewColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            // Clicks whose original source is not a column header end here without changing the
            // sort.
            GridViewColumnHeader l_columnHeader = e.OriginalSource as GridViewColumnHeader;
            if (l_columnHeader == null)
            {
                return;
            }

            // Padding header is useless for column sorting.
            // Ignore it so the header arrow, if any, is not removed.
            if (l_columnHeader.Role == GridViewColumnHeaderRole.Padding)
            {
                return;
            }

            ListSortDirection l_direction;

            // Example trace: clicking Name sorts ascending, clicking Name again sorts descending,
            // then clicking Code sorts ascending and clears the arrow from Name.
            if (l_columnHeader != this.m_lastColumnClicked)
            {
                l_direction = ListSortDirection.Ascending;
            }
            else
            {
                // User clicked the same column header, swap sorting direction
                if (this.m_lastDirection == ListSortDirection.Ascending)
                {
                    l_direction = ListSortDirection.Descending;
                }
                else
                {
                    l_direction = ListSortDirection.Ascending;
                }
            }

            // The header text itself becomes the sort key passed to the presenter. A header that
            // is not a string yields null here.
            var l_binding = l_columnHeader.Column.Header as string; // See column.DisplayMemberBinding;

            // Ask the presenter to sort the selected element.
            this.Presenter.Sort(l_binding, l_direction);

            // Change header arrow
            if (l_direction == ListSortDirection.Ascending)
            {
                // FindResource throws if the key is not found. The "as" cast gives a null
                // template, and so no arrow, if the resource is not a DataTemplate.
                l_columnHeader.Column.HeaderTemplate = this.m_listViewCredentials.FindResource("HeaderTemplateArrowUp") as DataTemplate;
            }
            else
            {
                l_columnHeader.Column.HeaderTemplate = this.m_listViewCredentials.FindResource("HeaderTemplateArrowDown") as DataTemplate;
            }

            // Remove arrow from previously sorted header
            if (this.m_lastColumnClicked != null && this.m_lastColumnClicked != l_columnHeader)
            {
                // When the same header is clicked again, it keeps the arrow template just set
                // above instead of being cleared.
                this.m_lastColumnClicked.Column.HeaderTemplate = null;
            }

            this.m_lastColumnClicked = l_columnHeader;
            this.m_lastDirection = l_direction;
        }

        /// <summary>
        /// Called when [presenter maximum credential batch reached].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnPresenter_MaximumCredentialBatchReached(object sender, EventArgs e)
        {
            // Only informs the user when the presenter raises its batch limit event; no page state
            // changes here.
            EmoMessageBox.Show(TLanguage.GetString(4512)
                , string.Empty
                , TLanguage.GetString(TLanguageIds.OK)
                , EmoMessageBoxImage.Information);
        }

        /// <summary>
        /// Called when status expiration value is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnStatusExpirationValueChanged(object sender, EventArgs e)
        {
            // All five values are copied into the template whenever any one of them changes.
            // Nothing is recorded while the presenter has no template.
            var statusExpirationControl = sender as StatusExpirationControl;
            if (statusExpirationControl != null && this.Presenter.CredentialTemplate != null)
            {
                var credentialModel = this.Presenter.CredentialTemplate;
                credentialModel.AccessStatus = statusExpirationControl.Status;
                credentialModel.ExpirationMode = statusExpirationControl.ExpirationMode;
                credentialModel.ActivationDate = statusExpirationControl.ActivationDate;
                credentialModel.ExpirationDate = statusExpirationControl.ExpirationDate;
                credentialModel.ExpirationDuration = statusExpirationControl.ExpirationDuration;
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Creates the credentials.
        /// </summary>
        /// <returns>True on success. False otherwise.</returns>
        public bool CreateCredentials()
        {
            bool success = false;

            if (this.CanCreateCredentials)
            {
                SystemError l_error;
                // l_error is read only when creation fails; its ResourceId supplies the detail
                // text of the warning.
                success = this.Presenter.CreateCredentials(out l_error);

                if (success)
                {
                    // Entry-control settings are persisted only after a successful creation, never
                    // after a failure.
                    this.SaveUserSettings();
                }
                else
                {
                    EmoMessageBox.Show(TLanguage.GetString(TLanguageIds.ErrorCantCreateCredentials)
                        , TLanguage.GetString(l_error.ResourceId)
                        , TLanguage.GetString(TLanguageIds.OK)
                        , EmoMessageBoxImage.Warning);
                }
            }

            return success;
        }

        /// <summary>
        /// Initialize the presenter and the various controls.
        /// </summary>
        /// <param name="workspace">The current workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            // The argument check comes before any control is touched, so a null workspace leaves
            // the whole page uninitialized.
            if (workspace == null)
            {
                throw new ArgumentNullException("workspace");
            }

            // The partition selector is set up against the AddCredentials privilege.
            this.m_partitionSelector.Initialize(workspace, Privilege.AddCredentials);

            this.m_badgeTemplateSelector.Initialize(workspace);

            this.Presenter.Initialize(workspace);

            // These two steps read the presenter's entry controls and credential template, so they
            // follow Presenter.Initialize.
            this.PopulateBatchEntryControls();

            this.PopulateStatusExpirationControl();
        }

        #endregion Public Methods

        #region Private Methods

        private void PopulateBatchEntryControls()
        {
            // Tabs are appended without clearing existing ones, so each call to Initialize adds
            // another set.
            var controls = this.Presenter.GetBatchEntryControls();
            foreach (ICredentialEntryControl control in controls)
            {
                // The control itself becomes the tab's Content, which is how Dispose and
                // SaveUserSettings later find it by walking the tabs.
                var tabItem = new TabItem()
                {
                    Header = this.Presenter.GetCredentialEntryControlName(control),
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Content = control
                };

                this.m_tabControlCreationEntry.Items.Add(tabItem);
            }
        }

        private void PopulateStatusExpirationControl()
        {
            // When no status/expiration control exists, the method does nothing.
            if (this.m_statusExpirationControl != null)
            {
                AccessStatus status;
                ExpirationMode mode;
                DateTime activationDate, expirationDate;
                int duration;
                if (this.Presenter != null && this.Presenter.CredentialTemplate != null)
                {
                    status = this.Presenter.CredentialTemplate.AccessStatus;
                    mode = this.Presenter.CredentialTemplate.ExpirationMode;
                    activationDate = this.Presenter.CredentialTemplate.ActivationDate;
                    expirationDate = this.Presenter.CredentialTemplate.ExpirationDate;
                    duration = this.Presenter.CredentialTemplate.ExpirationDuration;
                }
                else
                {
                    // Without a template the control starts at Granted with no expiration, both
                    // dates at DateTime.MinValue and a duration of 1.
                    status = AccessStatus.Granted;
                    mode = ExpirationMode.None;
                    activationDate = DateTime.MinValue;
                    expirationDate = DateTime.MinValue;
                    duration = 1;
                }
                // The credential type passed is always Standard, whichever branch supplied the
                // values.
                this.m_statusExpirationControl.SetStatusExpirationValues(status, mode, activationDate, expirationDate, duration, CredentialType.Standard);
            }
        }

        private void SaveUserSettings()
        {
            SystemError l_error;
            // Each entry control saves its own settings first; then a single UpdateDS call is made
            // on the workspace's entity manager.
            foreach (TabItem tabItem in this.m_tabControlCreationEntry.Items)
            {
                var entryControl = tabItem.Content as ICredentialEntryControl;
                if (entryControl != null)
                {
                    entryControl.SaveUserSettings();
                }
            }
            this.Presenter.Workspace.Proxy.EntityManager.UpdateDS(out l_error);
        }

        /// <summary>
        /// Subscribes to presenter.
        /// </summary>
        private void SubscribeToPresenter()
        {
            if (this.Presenter != null)
            {
                // The unsubscribe method builds a new delegate over the same target and method.
                // Delegate equality makes it match this one, so it detaches the handler.
                this.Presenter.MaximumCredentialBatchReached += new EventHandler<EventArgs>(this.OnPresenter_MaximumCredentialBatchReached);
            }
        }

        /// <summary>
        /// Unsubscribes from presenter.
        /// </summary>
        private void UnsubscribeFromPresenter()
        {
            if (this.Presenter != null)
            {
                this.Presenter.MaximumCredentialBatchReached -= new EventHandler<EventArgs>(this.OnPresenter_MaximumCredentialBatchReached);
            }
        }

        /// <summary>
        /// Subscribes to status expiration control.
        /// </summary>
        private void SubscribeStatusExpirationControl()
        {
            // The type test also fails on null, so when the control is absent nothing is
            // subscribed and no exception is thrown.
            if (this.m_statusExpirationControl is StatusExpirationControl)
            {
                this.m_statusExpirationControl.ValueChanged += new EventHandler(this.OnStatusExpirationValueChanged);
            }
        }

        /// <summary>
        /// Unsubscribes from status expiration control.
        /// </summary>
        private void UnsubscribeStatusExpirationControl()
        {
            if (this.m_statusExpirationControl is StatusExpirationControl)
            {
                this.m_statusExpirationControl.ValueChanged -= new EventHandler(this.OnStatusExpirationValueChanged);
            }
        }

        #endregion Private Methods
    }
}
