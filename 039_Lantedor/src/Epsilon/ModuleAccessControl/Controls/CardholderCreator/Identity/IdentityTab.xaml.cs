/*
 * Backs the identity tab of the cardholder creator. Initialize wires a workspace and a
 * CardholderCreatorPresenter into child controls declared in XAML: the custom field editor,
 * credential assignment, partition selector, cardholder group selector and, for visitors, a host
 * combo browser. It must run before the handlers can do anything. Data flows both ways between the
 * presenter's Cardholder model and the controls. A StatusExpirationControl built in code is filled
 * from the model and pushes edits back, and group selections are checked with
 * CardholderGroupParentHelper before being written to the model. Presenter events reload the
 * controls when the edited entity or its status changes, and a one-way converter turns a nullable
 * boolean into localized text.
 */
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.AccessControl.Windows.Controls.Credentials.StatusExpiration;
using Lantedor.Diagnostics;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.CustomFields.Editor;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Enumerations;
using static Lantedor.Synergis.Common.Guids;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data.Converters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator.Identity
{
    public partial class IdentityTab : UserControl, IDisposable
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="Presenter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register("Presenter", typeof(CardholderCreatorPresenter), typeof(IdentityTab));

        /// <summary>
        /// Identifies the <see cref="SortedCrendentialsView"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SortedCrendentialsViewProperty = DependencyProperty.Register("SortedCrendentialsView", typeof(ICollectionView), typeof(IdentityTab));

        /// <summary>
        /// Identifies the <see cref="TimeZoneService"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TimeZoneServiceProperty = DependencyProperty.Register("TimeZoneService", typeof(ITimeZoneService), typeof(IdentityTab));

        #endregion

        #region Fields

        /// <summary>
        /// Set only while OnEntitySelectorSelectedEntititesChanged rolls the group selector back to
        /// the model's groups. While it is true that handler returns at once, so any
        /// SelectedEntititesChanged raised by the rollback itself is ignored rather than validated
        /// again.
        /// </summary>
        private bool m_isUpdatingParents;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the presenter.
        /// </summary>
        /// <value>The presenter.</value>
        public CardholderCreatorPresenter Presenter
        {
            get { return (CardholderCreatorPresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the sorted crendentials view.
        /// </summary>
        /// <value>The sorted crendentials view.</value>
        public ICollectionView SortedCrendentialsView
        {
            get { return (ICollectionView)GetValue(SortedCrendentialsViewProperty); }
            set { SetValue(SortedCrendentialsViewProperty, value); }
        }

        /// <summary>
        /// Gets or sets the time zone service.
        /// </summary>
        public ITimeZoneService TimeZoneService
        {
            get { return (ITimeZoneService)GetValue(TimeZoneServiceProperty); }
            // Private setter, so only Initialize assigns the service, taken from the workspace.
            // Because it is a dependency property, the time-zone binding built for the
            // status-expiration control follows its value.
            private set { SetValue(TimeZoneServiceProperty, value); }
        }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        /// <value>The workspace.</value>
        public Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace
        { get; private set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityTab"/> class.
        /// </summary>
        public IdentityTab()
        {
            InitializeComponent();
            // The instance is registered with MemoryProfiler here and removed only in the
            // finalizer, so the profiler entry lasts until garbage collection, not until Dispose.
            MemoryProfiler.AddInstance(this);
        }

        #region IDisposable

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            // All cleanup sits under disposing == true and the finalizer only updates
            // MemoryProfiler, so child controls and event handlers are released only through this
            // call.
            Dispose(true);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposable child controls are disposed and their fields nulled, so a second
                // Dispose call skips them. The partition selector is only dropped.
                if (m_assignCredentialCtl != null)
                {
                    m_assignCredentialCtl.Dispose();
                    m_assignCredentialCtl = null;
                }

                m_partitionSelector = null;

                if (m_customFieldEditor != null)
                {
                    m_customFieldEditor.Dispose();
                    m_customFieldEditor = null;
                }

                m_cardholderGroupSelector = null;

                // The presenter's status-expiration event is detached first.
                // SetExpirationControlContent(null) then removes the ValueChanged handler from the
                // code-built control and disposes that control if it is IDisposable.
                UnsubscribeCardholderStatusExpirationControlChanged();
                if (m_statusExpiration != null)
                {
                    SetExpirationControlContent(null);
                    m_statusExpiration = null;
                }

                UnsubscribeCardholderBrowserSelector();
                UnsubscribeCardholderGroupSelector();
                if (Presenter != null)
                {
                    UnsubscribePresenter();
                }
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="IdentityTab"/> class.
        /// </summary>
        ~IdentityTab()
        {
            MemoryProfiler.RemoveInstance(this);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Returns antipassback to inheritance. When an inherited value exists it is first copied
        /// into BypassAntiPassbackRules, so the field shows the value it now follows. With no
        /// inherited value the current flag stays as is but is still marked inherited.
        /// </summary>
        private void OnButtonInheritAntipassbackExemptionClicked(object sender, RoutedEventArgs e)
        {
            if (Presenter.Cardholder.AntipassbackExemptionCurrentValue != null)
            {
                Presenter.Cardholder.BypassAntiPassbackRules = Presenter.Cardholder.AntipassbackExemptionCurrentValue.Value;
            }
            Presenter.Cardholder.IsAntipassbackExemptionInherit = true;
        }

        /// <summary>
        /// Same pattern for the access permission level. When the model has no inherited level, the
        /// level is set to 7 before the inherited flag is raised.
        /// </summary>
        private void OnButtonRevertToInheritedSecurityClearanceClicked(object sender, RoutedEventArgs e)
        {
            if (Presenter.Cardholder.InheritedAccessPermissionLevel != null)
            {
                Presenter.Cardholder.AccessPermissionLevel = Presenter.Cardholder.InheritedAccessPermissionLevel.Value;
            }
            else
            {
                Presenter.Cardholder.AccessPermissionLevel = 7;
            }

            Presenter.Cardholder.IsAccessPermissionLevelInherited = true;
        }

        /// <summary>
        /// The presenter reports a status or expiration change, and the control is reloaded from
        /// the new cardholder model.
        /// </summary>
        private void OnCardholderStatusExpirationChanged(object sender, CardholderModelEventArgs e)
        {
            SetExpirationControlValue(e.NewCardholderEntity);
        }

        /// <summary>
        /// When the presenter moves to another cardholder model, both the status-expiration control
        /// and the group selector are reloaded from it. For a null model the control gets its
        /// defaults and the selector is left empty.
        /// </summary>
        private void OnCardholderEntityChanged(object sender, CardholderModelEventArgs e)
        {
            SetExpirationControlValue(e.NewCardholderEntity);
            m_cardholderGroupSelector.SelectedEntities.Clear();
            if (e.NewCardholderEntity != null)
            {
                foreach (Guid item in e.NewCardholderEntity.CardholderGroups)
                {
                    m_cardholderGroupSelector.SelectedEntities.Add(item);
                }
            }
        }

        /// <summary>
        /// Reverse direction of SetExpirationControlValue: copies all five status and expiration
        /// values from the control into the presenter's cardholder model. Events whose sender is
        /// not a StatusExpirationControl, or that arrive with no presenter or model, are ignored.
        /// </summary>
        private void OnExpirationControlValueChanged(object sender, EventArgs e)
        {
            var statusExpiration = sender as StatusExpirationControl;
            if (Presenter != null && Presenter.Cardholder != null && statusExpiration != null)
            {
                Presenter.Cardholder.AccessStatus = statusExpiration.Status;
                Presenter.Cardholder.ExpirationMode = statusExpiration.ExpirationMode;
                Presenter.Cardholder.ActivationDate = statusExpiration.ActivationDate;
                Presenter.Cardholder.ExpirationDate = statusExpiration.ExpirationDate;
                Presenter.Cardholder.ExpirationDuration = statusExpiration.ExpirationDuration;
            }
        }

        private void OnEntitySelectorSelectedEntititesChanged(object sender, EventArgs e)
        {
            // The early return covers the rollback below (m_isUpdatingParents) as well as calls
            // that arrive before Initialize has set Workspace and Presenter.
            if (m_isUpdatingParents || Presenter == null || Presenter.Cardholder == null || m_cardholderGroupSelector == null || Workspace == null)
            {
                return;
            }

            // The flag becomes true when CardholderGroupParentHelper.CanAddParent refuses at least
            // one selected group for this cardholder's entity. In that case the whole selection is
            // rejected.
            bool isValidSelection = false;
            var parentEntity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(Presenter.Cardholder.Entity);
            foreach (var item in m_cardholderGroupSelector.SelectedEntities)
            {
                // Groups the entity manager can't resolve (null) are skipped rather than rejected.
                // The loop checks every item instead of stopping at the first refusal.
                var childEntity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(item);
                if (childEntity != null && !CardholderGroupParentHelper.CanAddParent(parentEntity, childEntity))
                {
                    isValidSelection = true;
                }
            }

            // Example: the model holds groups {A}, the user adds B, and CanAddParent(cardholder,
            // B) is false. A message is shown, the selector is cleared and refilled with {A}, and
            // UpdateSelection refreshes its display, so the model never receives B.
            if (isValidSelection)
            {
                EmoMessageBox.Show(TLanguage.GetString(67108977), string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Information);

                m_isUpdatingParents = true;
                m_cardholderGroupSelector.SelectedEntities.Clear();
                foreach (var item in Presenter.Cardholder.CardholderGroups)
                {
                    m_cardholderGroupSelector.SelectedEntities.Add(item);
                }
                m_cardholderGroupSelector.UpdateSelection();
                m_isUpdatingParents = false;
            }
            else
            {
                // An accepted selection replaces the model's collection with a new
                // ObservableCollection built from the selector's entries. Later selector edits
                // therefore reach the model only through this handler.
                Presenter.Cardholder.CardholderGroups = new ObservableCollection<Guid>(m_cardholderGroupSelector.SelectedEntities);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the combo entity browser.
        /// </summary>
        /// <param name="cardholder">The cardholder.</param>
        public void FillComboEntityBrowser(Guid cardholder)
        {
            // Refreshes the host combo browser for the given cardholder id. Initialize configures
            // that browser only for visitors.
            m_cardholderComboBrowser.Refresh(cardholder);
        }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="presenter">The presenter.</param>
        public void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, CardholderCreatorPresenter presenter)
        {
            // Both arguments are required. Workspace is set before TimeZoneService because the
            // service is looked up from it, and Presenter is set before the switch below, which
            // reads Presenter.EntityType.
            Guard.ArgumentNotNull(workspace, nameof(workspace));
            Guard.ArgumentNotNull(presenter, nameof(presenter));

            this.Workspace = workspace;
            this.TimeZoneService = this.Workspace.Services.Get<ITimeZoneService>();

            Presenter = presenter;

            m_customFieldEditor.Initialize(this.Workspace, false);
            m_assignCredentialCtl.Initialize(workspace);

            //Configure the double entity browser
            m_cardholderGroupSelector.AllowSynchronizedEntities = false;
            // The group selector shows a flat list and excludes the AllCardholders entity, so that
            // group can't be chosen.
            m_cardholderGroupSelector.Initialize(Workspace);
            m_cardholderGroupSelector.ExcludedEntitites.Add(AllCardholders);
            m_cardholderGroupSelector.ViewType = typeof(EntityBrowserFlatView);

            // Entity type decides what the group selector lists and which privilege the partition
            // selector checks: AddCardholders for cardholders, CheckInVisitors for visitors. For
            // any other type the selector's type lists are left unchanged and the partition
            // selector is not initialized.
            switch (Presenter.EntityType)
            {
                case EntityType.Cardholder:
                    m_cardholderGroupSelector.EntityTypes.Clear();
                    m_cardholderGroupSelector.EntityTypes.Add(EntityType.CardholderGroup);
                    m_cardholderGroupSelector.SelectableEntityTypes.Add(EntityType.CardholderGroup);
                    m_partitionSelector.Initialize(Workspace, Privilege.AddCardholders);
                    break;
                case EntityType.Visitor:
                    m_cardholderGroupSelector.EntityTypes.Clear();
                    // Visitors get the CardholderGroup type added with an extra byte array
                    // argument that the cardholder case does not pass.
                    m_cardholderGroupSelector.EntityTypes.Add(EntityType.CardholderGroup, new byte[] { 1 });
                    m_cardholderGroupSelector.SelectableEntityTypes.Add(EntityType.CardholderGroup);
                    m_partitionSelector.Initialize(Workspace, Privilege.CheckInVisitors);

                    //Configure the ComboBrowser (for host contact selection)
                    m_cardholderComboBrowser.Initialize(workspace);
                    // For visitors the combo browser offers cardholders and cardholder groups,
                    // excludes the Visitors entity and shared entities, and is refreshed now and
                    // again on each drop-down.
                    m_cardholderComboBrowser.EntityTypes.Clear();
                    m_cardholderComboBrowser.AllowSharedEntities = false;
                    m_cardholderComboBrowser.SelectableEntityTypes.Clear();
                    m_cardholderComboBrowser.SelectableEntityTypes.Add(EntityType.Cardholder);
                    m_cardholderComboBrowser.SelectableEntityTypes.Add(EntityType.CardholderGroup);
                    m_cardholderComboBrowser.AutoDetermineMode();
                    m_cardholderComboBrowser.ExcludedEntities = new List<Guid> { Visitors };
                    m_cardholderComboBrowser.Refresh();
                    break;
            }

            // Refreshing after the type filters and exclusions are set makes the selector load
            // with them applied.
            m_cardholderGroupSelector.Refresh();

            // SubscribePresenter and the status-expiration setup both read Presenter, so they must
            // follow its assignment above.
            SubscribePresenter();
            InitializeStatusExpirationControl();

            // Load any existing cardholder group
            if (Presenter != null
                && Presenter.Cardholder != null
                && Presenter.Cardholder.CardholderGroups != null)
            {
                // Preselects the model's existing groups. The selector's change handler is
                // attached only afterwards, so this initial fill is neither validated nor written
                // back to the model.
                foreach (var item in Presenter.Cardholder.CardholderGroups)
                {
                    m_cardholderGroupSelector.SelectedEntities.Add(item);
                }
            }

            SubscribeCardholderComboBrowser();
            SubscribeCardholderGroupSelector();

            // Credentials are shown through the collection's default view, sorted by name, then by
            // the credential's entity, then by activation date, and exposed through
            // SortedCrendentialsView for binding.
            SortedCrendentialsView = CollectionViewSource.GetDefaultView(Presenter.CredentialsPresenter.Items);
            SortedCrendentialsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            SortedCrendentialsView.SortDescriptions.Add(new SortDescription("CredentialIdentifier.Entity", ListSortDirection.Ascending));
            SortedCrendentialsView.SortDescriptions.Add(new SortDescription("ActivationDate", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Builds the status-expiration editor in code and places it in the m_statusExpiration
        /// host. Nothing happens without a host or presenter, and only the cardholder and visitor
        /// types get a control.
        /// </summary>
        private void InitializeStatusExpirationControl()
        {
            if (m_statusExpiration != null && Presenter != null)
            {
                // Both the activation-date binding and the profile binding read the presenter's
                // CanModifyStatus, so one presenter flag enables or disables both parts of the
                // control.
                var binding = new Binding
                {
                    Source = Presenter,
                    Path = new PropertyPath(CardholderCreatorPresenter.CanModifyStatusProperty),
                };

                var profileBinding = new Binding
                {
                    Source = Presenter,
                    Path = new PropertyPath(CardholderCreatorPresenter.CanModifyStatusProperty),
                };

                // The time-zone binding takes this tab as its source, so the control follows later
                // changes of TimeZoneService.
                var timeZoneBinding = new Binding
                {
                    Source = this,
                    Path = new PropertyPath(TimeZoneServiceProperty),
                };

                switch (Presenter.EntityType)
                {
                    case EntityType.Cardholder:
                    case EntityType.Visitor:
                        var statusExpiration = new StatusExpirationControl
                        {
                            IsCardholder = true,
                        };
                        statusExpiration.SetBinding(StatusExpirationControl.CanModifyActivationDateProperty, binding);
                        statusExpiration.SetBinding(StatusExpirationControl.CanModifyProfileProperty, profileBinding);
                        statusExpiration.SetBinding(StatusExpirationControl.TimeZoneServiceProperty, timeZoneBinding);

                        // Order matters: the control is placed first, then filled from the model,
                        // and only then is ValueChanged subscribed. The initial fill therefore is
                        // not copied back to the model through OnExpirationControlValueChanged.
                        SetExpirationControlContent(statusExpiration);
                        SetExpirationControlValue(Presenter.Cardholder);
                        SubscribeCardholderExpirationControl();
                        SubscribeStatusExpirationControl();
                        break;
                }
            }
        }

        /// <summary>
        /// Swaps the host's content. The old content's ValueChanged handler is detached, the old
        /// content is disposed if it implements IDisposable, and then the new control, possibly
        /// null, is put in. Without a host nothing is replaced.
        /// </summary>
        private void SetExpirationControlContent(ContentControl control)
        {
            UnsubscribeCardholderExpirationControl();
            if (m_statusExpiration != null)
            {
                var disposable = m_statusExpiration.Content as IDisposable;
                disposable?.Dispose();

                m_statusExpiration.Content = control;
            }
        }

        /// <summary>
        /// Pushes values into the hosted control through a single SetStatusExpirationValues call. A
        /// null model gets defaults: Active status, InputDate mode, both dates DateTime.MinValue
        /// and a duration of 1.
        /// </summary>
        private void SetExpirationControlValue(CardholderModel cardholder)
        {
            if (m_statusExpiration != null)
            {
                var expirationControl = m_statusExpiration.Content as StatusExpirationControl;
                if (expirationControl != null)
                {
                    AccessStatus accessStatus;
                    ExpirationMode expirationMode;
                    DateTime activationDate;
                    DateTime expirationDate;
                    int expirationDuration;
                    if (cardholder != null)
                    {
                        accessStatus = cardholder.AccessStatus;
                        expirationMode = cardholder.ExpirationMode;
                        activationDate = cardholder.ActivationDate;
                        expirationDate = cardholder.ExpirationDate;
                        expirationDuration = cardholder.ExpirationDuration;
                        // A duration-based expiration whose date is DateTime.MaxValue is shown in
                        // InputDate mode. For example, UseDuration with ExpirationDate MaxValue
                        // reaches the control as InputDate with MaxValue. Only the value handed to
                        // the control changes, not the model.
                        if (expirationDate == DateTime.MaxValue && expirationMode == ExpirationMode.UseDuration)
                        {
                            expirationMode = ExpirationMode.InputDate;
                        }
                    }
                    else
                    {
                        accessStatus = AccessStatus.Active;
                        expirationMode = ExpirationMode.InputDate;
                        activationDate = DateTime.MinValue;
                        expirationDate = DateTime.MinValue;
                        expirationDuration = 1;
                    }

                    expirationControl.SetStatusExpirationValues(accessStatus, expirationMode, activationDate, expirationDate, expirationDuration);
                }
            }
        }

        /// <summary>
        /// Attaches to whichever StatusExpirationControl is currently hosted. A host holding other
        /// content, or none, is left alone.
        /// </summary>
        private void SubscribeCardholderExpirationControl()
        {
            if (m_statusExpiration != null)
            {
                var statusExpiration = m_statusExpiration.Content as StatusExpirationControl;
                if (statusExpiration != null)
                {
                    statusExpiration.ValueChanged += OnExpirationControlValueChanged;
                }
            }
        }

        /// <summary>
        /// Paired with UnsubscribeCardholderStatusExpirationControlChanged, which Dispose calls.
        /// </summary>
        private void SubscribeStatusExpirationControl()
        {
            if (Presenter != null)
            {
                Presenter.CardholderStatusExpirationChanged += OnCardholderStatusExpirationChanged;
            }
        }

        private void SubscribePresenter()
        {
            if (Presenter != null)
            {
                Presenter.EntityChanged += OnCardholderEntityChanged;
            }
        }

        private void SubscribeCardholderComboBrowser()
        {
            if (m_cardholderComboBrowser != null)
            {
                m_cardholderComboBrowser.DropDownOpened += OnCardholderComboBrowserDropDownOpened;
            }
        }

        private void SubscribeCardholderGroupSelector()
        {
            if (m_cardholderGroupSelector != null)
            {
                m_cardholderGroupSelector.SelectedEntititesChanged += OnEntitySelectorSelectedEntititesChanged;
            }
        }

        /// <summary>
        /// Reloads the combo browser on every opening of its list, rather than only once during
        /// Initialize.
        /// </summary>
        private void OnCardholderComboBrowserDropDownOpened(object sender, EventArgs e)
        {
            m_cardholderComboBrowser?.Refresh();
        }

        /// <summary>
        /// SetExpirationControlContent calls this before the content is replaced, so the handler is
        /// removed from the control that is leaving.
        /// </summary>
        private void UnsubscribeCardholderExpirationControl()
        {
            if (m_statusExpiration != null)
            {
                var statusExpiration = m_statusExpiration.Content as StatusExpirationControl;
                if (statusExpiration != null)
                {
                    statusExpiration.ValueChanged -= OnExpirationControlValueChanged;
                }
            }
        }

        private void UnsubscribePresenter()
        {
            if (Presenter != null)
            {
                Presenter.EntityChanged -= OnCardholderEntityChanged;
            }
        }

        private void UnsubscribeCardholderGroupSelector()
        {
            if (m_cardholderGroupSelector != null)
            {
                m_cardholderGroupSelector.SelectedEntititesChanged -= OnEntitySelectorSelectedEntititesChanged;
            }
        }

        private void UnsubscribeCardholderBrowserSelector()
        {
            if (m_cardholderComboBrowser != null)
            {
                m_cardholderComboBrowser.DropDownOpened -= OnCardholderComboBrowserDropDownOpened;
            }
        }

        private void UnsubscribeCardholderStatusExpirationControlChanged()
        {
            if (Presenter != null)
            {
                Presenter.CardholderStatusExpirationChanged -= OnCardholderStatusExpirationChanged;
            }
        }

        #endregion
    }

    #region BooleanToOnOffConverter

    /// <summary>
    /// One-way converter from a nullable boolean to localized text. Null, false and true each map
    /// to their own TLanguage string, and any other value type yields an empty string.
    /// </summary>
    internal sealed class BooleanToOnOffConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool offValueCheck = true;
            var result = String.Empty;
            if (value == null)
            {
                result = TLanguage.GetString(1716);
            }
            else if (value is Boolean?)
            {
                // offValueCheck is always true, so the else-if branch below is simply the true
                // case.
                bool state = (bool)value;
                if (!state)
                {
                    result = TLanguage.GetString(2473);
                }
                else if (state == offValueCheck)
                {
                    result = TLanguage.GetString(2472);
                }
            }

            return result;
        }
    }

    #endregion
}
