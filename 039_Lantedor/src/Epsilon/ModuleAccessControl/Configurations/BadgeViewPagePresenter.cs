#region Using Directives

using System;
using System.Windows;
using System.Windows.Media;

using Lantedor.AccessControl.Resources;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Core;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Synergis.Windows.Data.FeatureManager;

#endregion Using Directives

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Badge view page 
    /// </summary>
    /// 
    [EntityConfigurationSubPage(EntityType.Credential)]
    public sealed class BadgeViewPagePresenter : ConfigurationSubPagePresenter
    {
        /// <summary>
        /// Event to request refreshing the badge control.
        /// This happens when the badge template selector has suspended the change of the entity.
        /// </summary>
        public EventHandler RefreshBadge;

        #region Dependency Properties

        /// <summary>
        /// Selected badge dependency property
        /// </summary>
        public static readonly DependencyProperty SelectedBadgeProperty =
        DependencyProperty.Register("SelectedBadge", typeof(Guid), typeof(BadgeViewPagePresenter), new PropertyMetadata(Guid.Empty));

        #endregion Dependency Properties

        #region Private Data

        /// <summary>
        /// When set to true it will make the view refresh.
        /// This is used when the OnOtherEntityInvalidated is called but the data has not been refreshed yet.
        /// This gives a chance for the badge selectors to refresh the list of badges.
        /// </summary>
        private bool m_isUpdateNeeded;

        #endregion Private Data

        #region Public Properties

        /// <summary>
        /// Flags the operation as refreshing
        /// </summary>
        public bool IsRefreshing { get; private set; }

        /// <summary>
        /// Tab priority
        /// </summary>
        public override int Priority
        {
            get
            {
                // Sets where this tab sits in order among the sub-page tabs.
                return 200;
            }
        }

        /// <summary>
        /// Selected badge
        /// </summary>
        public Guid SelectedBadge
        {
            get { return (Guid)GetValue(SelectedBadgeProperty); }
            set { SetValue(SelectedBadgeProperty, value); }
        }

        /// <summary>
        /// Gets the tab image
        /// </summary>
        public override ImageSource TabImage
        {
            get
            {
                return ImageProvider.GetImageSource((Enum)Images.SmallImage.BadgeTemplate);
            }
        }

        /// <summary>
        /// Gets the valid flags that are monitored by this presenter.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags
        {
            get { return ValidFlags.AccessRules; }
        }

        #endregion Public Properties

        #region Constructors
        /// <summary>
        /// Constructor of the presenter class
        /// </summary>
        public BadgeViewPagePresenter()
        {
            // Sets the presenter name
            Name = TLanguage.GetString((Int32)ACLID.TabBadgeView);
        }
        #endregion Constructors

        #region Protected Methods

        /// <summary>
        /// Event called when the current entity is invalidated.
        /// </summary>
        /// <param name="update">Event update data.</param>
        /// <param name="isLocalUpdate">Flag indicating is the event was consumed locally or not.</param>
        protected override void OnCurrentEntityInvalidated(EventUpdateData update, Boolean isLocalUpdate)
        {
            // Only changes that can affect which badges are available, or the selected badge,
            // trigger a refresh of the page.
            if ((update.ValidFlag & (ValidFlags.AccessRules | ValidFlags.DynamicProperties | ValidFlags.OtherProperties | ValidFlags.Badge)) != ValidFlags.None)
                RefreshPageInternal();
        }

        /// <summary>
        /// Called when the item associated with the view model has changed.
        /// </summary>
        protected override void OnEntityGuidChanged()
        {
            base.OnEntityGuidChanged();

            // Update the tab visibility based on the new entity.
            IsTabVisible = IsBadgeFeatureEnabled()
                            && Entity != null
                            // Only visible for master entities
                            && (Entity.Synchronised == false || Entity.Owners.MasterRoleType == ExternalSystemType.AccessControl);
        }

        /// <summary>
        /// Event called when an invalidated entity other than the current entity is received.
        /// </summary>
        /// <param name="update">Event update data.</param>
        /// <param name="isLocalUpdate">Indicates if the event was sent locally or by a remote SharedCache.</param>
        /// <param name="isLast">Flag indicating whether this is the last invalidate entity to give a chance to delay some calculation.</param>
        protected override void OnOtherEntityInvalidated(EventUpdateData update, Boolean isLocalUpdate, Boolean isLast)
        {
            // If the entity changed
            // A badge is a thing that can only change on the entity.
            if (Entity != null && m_isUpdateNeeded == false)
            {
                // Only cardholder and visitor updates matter here, and only when they concern this
                // credential's cardholder. The flag is set now and the refresh is done once, on
                // the last update in the batch.
                switch (update.EntityType)
                {
                    case EntityType.Cardholder:
                    case EntityType.Visitor:
                        {
                            // If the entity is in local or remote, invalidate.
                            if ((update.ValidFlag & (ValidFlags.AccessRules | ValidFlags.DynamicProperties | ValidFlags.OtherProperties | ValidFlags.Badge)) != ValidFlags.None)
                            {
                                IBOCredential credential = Entity as IBOCredential;

                                if (credential != null && credential.Cardholder == update.EntityGuid)
                                {
                                    // We have to mark that an update is needed because the content of the Cardholder has not been refreshed
                                    // so the Badge selectors will not be able to know all the badges available.
                                    m_isUpdateNeeded = true;
                                }
                            }
                        }
                        break;
                }
            }

            // The flag must be cleared before refreshing, because the refresh goes through
            // RefreshData, and an update arriving during it must not be lost or turn into a loop.
            if (isLast && m_isUpdateNeeded)
            {
                // We make sure that we reset the flag prior to doing the refresh.
                // ResetState will call RefreshData, which is adding the event to the ignore list.
                m_isUpdateNeeded = false;
                RefreshPageInternal();
            }

            // Call base
            base.OnOtherEntityInvalidated(update, isLocalUpdate, isLast);
        }

        #endregion Protected Methods

        #region Public Methods
        /// <summary>
        /// Creates a new instance of a view
        /// </summary>
        /// <returns>View instance</returns> 
        public override IConfigurationSubPageView CreateView()
        {
            return new BadgeViewPage();
        }

        /// <summary>
        /// Refreshes the page data
        /// </summary>
        public override void RefreshData()
        {
            // Cast the entity as a credential
            IBOCredential cardholder = Entity as IBOCredential;
            if (cardholder != null)
            {
                // A remembered template that no longer exists falls back to Guid.Empty, meaning no
                // badge is selected.
                SelectedBadge = Proxy.EntityManager.EntityExist(cardholder.LastSelectedBadgeTemplate, true) ? cardholder.LastSelectedBadgeTemplate : Guid.Empty;
                if (this.RefreshBadge != null)
                {
                    this.RefreshBadge(this, EventArgs.Empty);
                }
            }
            // Here visibility depends only on the feature check, unlike OnEntityGuidChanged, which
            // also checks the entity and its master role.
            IsTabVisible = IsBadgeFeatureEnabled();
        }

        /// <summary>
        /// Indicates if the state is supported for this Presenter.
        /// </summary>
        /// <param name="removeFromCache">Flag indicating if we should remove the entity from Cache.</param>
        /// <returns>True for success, false otherwise.</returns>
        protected override Boolean ResetState(Boolean removeFromCache)
        {
            bool result;
            try
            {
                // IsRefreshing stays true for the whole reset; the finally block clears it even
                // if the reset throws.
                IsRefreshing = true;
                result = base.ResetState(removeFromCache);

                RefreshData();
            }
            finally
            {
                IsRefreshing = false;
            }

            return result;
        }

        #endregion Public Methods

        #region Internal Methods
        /// <summary>
        /// Updates the LastSelectedBadgeTemplate and sends the ConfigurationChanged event.
        /// </summary>
        internal void ProcessSelectedBadgeChanged()
        {
            IBOCredential credential = Entity as IBOCredential;
            // This does nothing before the entity is loaded, so the selector's first setting of
            // the value does not mark the entity as changed.
            if (credential != null && State != ModelState.NotLoaded)
            {
                // Check if the value is different or not
                if (credential.LastSelectedBadgeTemplate != SelectedBadge)
                {
                    // If the value is different, update the entity and signal that data changed
                    credential.LastSelectedBadgeTemplate = SelectedBadge;
                    FireConfigurationChanged();
                }
            }
        }
        #endregion Internal Methods

        private void RefreshPageInternal()
        {
            try
            {
                // IsRefreshing is cleared in the finally block, even if the refresh throws.
                IsRefreshing = true;
                RefreshPage();
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        #region Private Methods
        /// <summary>
        /// Is the badge feature enabled in the SystemConfiguration.
        /// </summary>
        /// <returns></returns>
        private Boolean IsBadgeFeatureEnabled()
        {
            // All three checks must pass: the license flags and the runtime feature availability
            // check.
            IBOSystemConfiguration systemConfiguration = Proxy.EntityManager.SystemConfiguration;
            return systemConfiguration != null && systemConfiguration.License.SynergisFeaturesEnabled
                                && systemConfiguration.License.fBadge
                                && FeatureAvailabilityManager.Instance.IsAvailable("7998D286-6F02-4F55-99D1-F0A92BB099B0");
        }
        #endregion Private Methods
    }
}
