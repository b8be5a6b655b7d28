using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Media;
using Lantedor.Sentinel.Resources;
using Lantedor.AccessControl.Resources.Images;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Security.Domain.Routables.Events;
using Lantedor.Windows.Commands;

using IBOSystemConfiguration = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOSystemConfiguration;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Stores;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Routables;
using Lantedor.Epsilon.ModuleAccessControl.Managers;
using Lantedor.AccessControl.Resources;
using Lantedor.Sentinel.Windows.Common.Commands;
using Lantedor.Platform.Windows.Commands;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Configuration presenter of entity Badge
    /// </summary>
    [EntityConfigurationSubPage(EntityType.BadgeDesign)]
    public sealed class BadgePropertyPagePresenter : ConfigurationSubPagePresenter
    {
        /// <summary>
        /// Set priority to the badge designer tab
        /// </summary>
        public override int Priority      
        {
            get { return 100; }
        }

        /// <summary>
        /// Set the badge designer tab image
        /// </summary>
        public override ImageSource TabImage
        {
            get { return ImageProvider.GetImageSource(SmallImage.BadgeTemplate); }
        }

        /// <summary>
        /// Gets the flags that this sub page is monitoring for changed... This can be more than one
        /// flag... just F or them together and we will only call OnCurrentEntityInvalidated if the
        /// valid flag matches one of the flags defined in MonitoredValidFlags.
        /// </summary>
        /// <remarks>
        /// Since we need to monitor our interest in this state, that is why we have
        /// ValidFlags.Asked in our monitored flags...
        /// </remarks>
        protected override ValidFlags MonitoredValidFlags
        {
            // OnCurrentEntityInvalidated compares each update against this value, so adding flags
            // here widens which server changes cause a redraw.
            get { return ValidFlags.Asked; }
        }

        #region Events
        /// <summary>
        /// Event when data refresh occurs
        /// </summary>
        public event EventHandler RefreshRequested;

        /// <summary>
        /// Event when settings reset occurs
        /// </summary>
        public event EventHandler ResetRequested;

        /// <summary>
        /// Event when Save occurs
        /// </summary>
        public event EventHandler SaveRequested;
        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="BadgePropertyPagePresenter"/> class.
        /// </summary>
        public BadgePropertyPagePresenter()
        {
            this.Name = TLanguage.GetString(4687);
        }       

        /// <summary>
        /// Triggered when the entity is locally modified or when the change comes from the network.
        /// </summary>
        /// <param name="update">Event object with values describing what the change was.</param>
        /// <param name="isLocalUpdate">If true, this change came from the the client, If false, that cahngel came from the server and has been synchronized successfully</param>
        protected override void OnCurrentEntityInvalidated(EventUpdateData update, bool isLocalUpdate)
        {
            // Only changes that carry the Asked flag and came from the server redraw the designer.
            // Local updates are skipped, so the client's own edits never trigger a redraw here.
            if (ValidFlagExtensions.HasAtLeastOneFlag(update.ValidFlag, this.MonitoredValidFlags) && !isLocalUpdate)
            {
                ((BadgePropertyPage)this.SpecificPage).RefreshBadgeDesigner();
            }
        }

        /// <summary>
        /// Called after the configuration OK button was pressed
        /// </summary>
        public void ConfigChanged()
        {
            FireConfigurationChanged();
        }

        /// <summary>
        /// Create a view for this presenter
        /// </summary>
        public override IConfigurationSubPageView CreateView()
        {
            return new BadgePropertyPage();
        }

        /// <summary>
        /// Refresh the data previously saved.
        /// </summary>
        public override void RefreshData()
        {
            // Listeners are notified before tab visibility and read-only state are recomputed, so
            // during their handlers those values still hold the previous refresh's results.
            if (RefreshRequested != null)
                RefreshRequested(this, EventArgs.Empty);

            // The system configuration is read again on every refresh, so a license change takes
            // effect the next time data is refreshed.
            IBOSystemConfiguration systemConfig = base.Proxy.EntityManager.SystemConfiguration;
            // The tab shows only when both Synergis features and the badge license are enabled. If
            // either is off, it stays hidden.
            this.IsTabVisible = systemConfig.License.SynergisFeaturesEnabled && systemConfig.License.fBadge;
            ((BadgePropertyPage)this.SpecificPage).SetReadOnly(GetReadOnly() || (Entity.Shared && !Entity.Running));
        }



        /// <summary>
        /// Resets the state.
        /// </summary>
        /// <param name="removeFromCache">if set to <c>true</c> [remove from cache].</param>
        protected override bool ResetState(bool removeFromCache)
        {
            // Listeners run before the base reset, so they still see the state as it was before
            // any cache removal.
            if (ResetRequested != null)
                ResetRequested(this, EventArgs.Empty);

            return base.ResetState(removeFromCache);
        }

        /// <summary>
        /// Save the state of the object. Do not the values in the datastore.
        /// </summary>
        /// <param name="fDueToPrepareUnload">true if the save is due to a prepare unload request.</param>
        /// <returns>true if the client can navigate to another page</returns>
        protected override bool SaveState(bool fDueToPrepareUnload)
        {
            // Listeners are raised before the base save. Only the base result decides whether the
            // client may navigate away.
            if (SaveRequested != null)
                SaveRequested(this, EventArgs.Empty);

            return base.SaveState(fDueToPrepareUnload);
        }
        #endregion
    }
}
