/*
 * Presents the advanced settings sub-page of an elevator, exposing its relay timeout and its
 * free-access-on-normal-output flag as dependency properties for the view. Loading fetches the
 * elevator by guid and copies both values into the properties. Each later property change writes
 * back to the elevator and raises a configuration change. A relay timeout change made while the
 * page is read-write is also pushed into the output XML of the devices behind the elevator's
 * strike access points. The tab is hidden for federated or missing elevators, and the view is
 * forced read-only for synchronised ones.
 */
using System;
using System.Linq;
using System.Windows;
using Lantedor.Platform.DataModel;
using Lantedor.Platform.Resources.Provider;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Themes;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    [EntityConfigurationSubPage(EntityType.Elevator)]
    public sealed class ElevatorAdvancedPagePresenter : ConfigurationSubPagePresenter
    {
        #region Properties.

        /// <summary>
        /// Gets the elevator.
        /// </summary>
        /// <value>
        /// The elevator.
        /// </value>
        public IBOElevator Elevator
        {
            // Assigned only by LoadElevatorFromWorkspace and null when no elevator matches the
            // guid; both change handlers then return without doing anything.
            get;
            private set;
        }

        /// <summary>
        /// Backed by IsFreeAccessOnNormalOutputProperty, so a changed value runs
        /// OnIsFreeAccessOnNormalOutputChanged and is written to the elevator.
        /// </summary>
        public bool IsFreeAccessOnNormalOutput
        {
            get { return (bool)GetValue(IsFreeAccessOnNormalOutputProperty); }
            set { SetValue(IsFreeAccessOnNormalOutputProperty, value); }
        }

        /// <summary>
        /// Gets the priority of the sub-page.
        /// A high priority means at the end of the list.
        /// </summary>
        /// <value>The priority.</value>
        public override int Priority
        {
            get { return 500; }
        }

        /// <summary>
        /// Gets or sets the relay timeout.
        /// </summary>
        /// <value>
        /// The relay timeout.
        /// </value>
        public int RelayTimeout
        {
            // Backed by StandardGrantTimeProperty, which is registered under the name
            // RelayTimeout, so a changed value runs OnGrantTimeChanged.
            get { return (int)GetValue(StandardGrantTimeProperty); }
            set { SetValue(StandardGrantTimeProperty, value); }
        }

        /// <summary>
        /// Gets the valid flags needed to be current before updating the page.
        /// </summary>
        /// <value>The valid flags.</value>
        protected override ValidFlags MonitoredValidFlags
        {
            get { return ValidFlags.EntityValid; }
        }

        #endregion

        #region Constructors

        public ElevatorAdvancedPagePresenter()
        {
            Name = TLanguage.GetString(7622);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.ImageElevatorAdvancedSettings);
        }

        #endregion

        #region Events callbacks.

        /// <summary>
        /// Dependency property callbacks must be static, so this one only casts the sender and
        /// forwards to the instance handler.
        /// </summary>
        private static void OnGrantTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var specificPage = d as ElevatorAdvancedPagePresenter;
            if (specificPage != null)
                specificPage.OnGrantTimeChanged();
        }

        private static void OnIsFreeAccessOnNormalOutputPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var specificPage = d as ElevatorAdvancedPagePresenter;
            if (specificPage != null)
                specificPage.OnIsFreeAccessOnNormalOutputChanged();
        }

        /// <summary>
        /// Called when the guid has changed.
        /// </summary>
        protected override void OnEntityGuidChanged()
        {
            base.OnEntityGuidChanged();
            // Do not allow to set relay timeout on federated entities.
            var specificEntity = Entity as IBOElevator;
            // The tab is shown only when the entity is an elevator that is not federated.
            IsTabVisible = specificEntity != null && !specificEntity.IsFederated;
        }

        /// <summary>
        /// This also runs while LoadElevatorFromWorkspace assigns RelayTimeout. At that point State
        /// is Uninitialized, so only the elevator field is written. For example, loading a timeout
        /// of 5 over the default 0 writes 5 back to the elevator and skips the device loop.
        /// </summary>
        private void OnGrantTimeChanged()
        {
            if (Elevator == null)
                return;

            Elevator.ElevatorRelayTimeout = RelayTimeout;
            FireConfigurationChanged();

            // Devices are updated only after a successful load has set ReadWrite, which in
            // practice means a user edit.
            if (State == ModelState.ReadWrite)
            {
                Elevator.ElevatorRelayTimeout = RelayTimeout;
                foreach (Guid childGuid in Elevator.Children)
                {
                    var accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(childGuid);
                    // Only strike access points carry an output whose grant time follows the
                    // elevator's relay timeout. Children that are not access points, or are of
                    // another type, are skipped.
                    if (accessPoint != null && accessPoint.AccessPointType == AccessPointType.Strike)
                    {
                        IBODevice accessPointDevice = Proxy.EntityManager.GetEntity<IBODevice>(accessPoint.Device);
                        if (accessPointDevice != null)
                        {
                            // The device's physical parent is the unit whose extension type and
                            // extension XML select the descriptor that can parse the device XML.
                            IBOAccessControlUnit unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(accessPointDevice.PhysicalParent);
                            if (unit != null)
                            {
                                IDeviceExtensionDescriptor extension = DeviceExtensionManager.Instance
                                    .GetDescriptor(unit.ExtensionType, unit.SpecificExtensionXml);

                                if(extension != null)
                                {
                                    // The extension rebuilds an output object from the device's
                                    // stored XML. If no output results, the device is left
                                    // unchanged.
                                    IOutput output = extension.BuildDeviceFromXml(accessPointDevice.XmlData, typeof(IOutput)) as IOutput;

                                    if (output != null)
                                    {
                                        var formatter = output as IDeviceSpecificXMLFormatter;

                                        output.NormalGrantTime = (uint)RelayTimeout;
                                        // The formatter view of the same output object
                                        // re-serialises it with the new grant time, and that XML
                                        // replaces the device's stored XML.
                                        accessPointDevice.XmlData = formatter.XmlData;
                                    }
                                }
                            }
                        }
                    }
                }
                // Raised again so that the device XML edits are reported after the elevator field
                // change reported earlier.
                FireConfigurationChanged();
            }
        }

        private void OnIsFreeAccessOnNormalOutputChanged()
        {
            if (Elevator == null)
                return;

            Elevator.IsFreeAccessOnNormalOutput = IsFreeAccessOnNormalOutput;
            FireConfigurationChanged();
        }

        #endregion

        #region Public methods.

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <returns>The view.</returns>
        public override IConfigurationSubPageView CreateView()
        {
            return new ElevatorAdvancedPage();
        }

        /// <summary>
        /// Refreshes the data.
        /// This is called at times when the data need to be reloaded from
        /// the workspace.
        /// </summary>
        public override void RefreshData()
        {
            LoadElevatorFromWorkspace();
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        /// <param name="removeFromCache">if set to <c>true</c> [remove from cache].</param>
        /// <returns>true if ready for edition</returns>
        protected override bool ResetState(bool removeFromCache)
        {
            // The base result is captured before the reload, so the return value reflects the base
            // reset and not whether the elevator was found.
            var state = base.ResetState(removeFromCache);
            LoadElevatorFromWorkspace();
            return state;
        }

        /// <summary>
        /// Sets the view to readonly.
        /// </summary>
        /// <param name="isReadOnly">Uneditable if true.</param>
        protected override void SetReadOnly(bool isReadOnly)
        {
            base.SetReadOnly(isReadOnly);

            var specificEntity = Entity as IBOElevator;
            // The OR keeps a read-only state from the base call and forces read-only when the
            // entity is not an elevator or is synchronised.
            isReadOnly |= specificEntity == null || specificEntity.Synchronised;

            ControlBehavior.SetIsReadOnly(SpecificPage, isReadOnly);
        }

        #endregion

        #region Private methods.

        private void LoadElevatorFromWorkspace()
        {
            // Setting Uninitialized first keeps the property assignments below from pushing the
            // timeout into the devices.
            State = ModelState.Uninitialized;

            Elevator = Proxy.EntityManager.GetEntity<IBOElevator>(EntityGuid);
            if (Elevator == null)
                return;

            // Any exception while copying the values marks the page NotAvailable. Elevator stays
            // assigned, so later property changes still write to it.
            try
            {
                //update the fields
                RelayTimeout = Elevator.ElevatorRelayTimeout;
                IsFreeAccessOnNormalOutput = Elevator.IsFreeAccessOnNormalOutput;
                State = ModelState.ReadWrite;
            }
            catch
            {
                State = ModelState.NotAvailable;
            }
        }
        #endregion

        #region Dependency properties.

        /// <summary>
        /// The flag defaults to false. StandardGrantTimeProperty defaults to 0. Their callbacks run
        /// only when a value actually changes.
        /// </summary>
        public static readonly DependencyProperty IsFreeAccessOnNormalOutputProperty =
            DependencyProperty.Register("IsFreeAccessOnNormalOutput", typeof(bool),
            typeof(ElevatorAdvancedPagePresenter), new UIPropertyMetadata(false, OnIsFreeAccessOnNormalOutputPropertyChanged));
        // Using a DependencyProperty as the backing store for RelayTimeout.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty StandardGrantTimeProperty =
            DependencyProperty.Register("RelayTimeout", typeof(int),
            typeof(ElevatorAdvancedPagePresenter), new PropertyMetadata(0, OnGrantTimePropertyChanged));

        #endregion
    }
}
