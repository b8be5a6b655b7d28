using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Concurrency;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Device picker that, after each refresh, expands the tree from the access manager to the
    /// preferred unit and then to the preferred interface module.
    /// </summary>
    public class UnitInterfaceModuleDeviceCombo : ComboEntityBrowser
    {
        public static readonly DependencyProperty AccessManagerIdProperty =
            DependencyProperty.Register("AccessManagerId", typeof(Guid), typeof(UnitInterfaceModuleDeviceCombo), new PropertyMetadata(Guid.Empty));
        
        public Guid AccessManagerId
        {
            get { return (Guid)GetValue(AccessManagerIdProperty); }
            set { SetValue(AccessManagerIdProperty, value); }
        }

        /// <summary>
        /// Read from the first byte listed for InterfaceModuleOnUnit; an empty list or an unknown
        /// value gives Input.
        /// </summary>
        public DeviceType DeviceType
        {
            get
            {
                IList<byte> types = EntityTypes[EntityType.InterfaceModuleOnUnit];
                if (types.Count == 0)
                    return DeviceType.Input;

                switch (types[0])
                {
                    case (byte)DeviceType.Reader:
                        return DeviceType.Reader;

                    case (byte)DeviceType.Input:
                        return DeviceType.Input;

                    case (byte)DeviceType.Output:
                        return DeviceType.Output;

                    default:
                        return DeviceType.Input;
                }
            }
            // The device connection's view binds the kind of device picked.
            set { SetValue(DeviceTypeProperty, value); }
        }

        /// <summary>The kind of device picked, as the view binds it: the one sub type listed for InterfaceModuleOnUnit.</summary>
        public static readonly DependencyProperty DeviceTypeProperty =
            DependencyProperty.Register("DeviceType", typeof(DeviceType), typeof(UnitInterfaceModuleDeviceCombo),
                new PropertyMetadata(DeviceType.Input, (d, e) => ((UnitInterfaceModuleDeviceCombo)d).ListDeviceType((DeviceType)e.NewValue)));

        private void ListDeviceType(DeviceType deviceType)
        {
            EntityTypes.Remove(EntityType.InterfaceModuleOnUnit);
            EntityTypes.Add(EntityType.InterfaceModuleOnUnit, new[] { (byte)deviceType });
        }

        /// <summary>The access manager the tree opens at, as the device connection's view binds it (AccessManagerId, which the
        /// refresh reads).</summary>
        public static readonly DependencyProperty RootDirectoryProperty =
            DependencyProperty.Register("RootDirectory", typeof(Guid), typeof(UnitInterfaceModuleDeviceCombo),
                new PropertyMetadata(Guid.Empty, (d, e) => ((UnitInterfaceModuleDeviceCombo)d).AccessManagerId = (Guid)e.NewValue));

        public Guid RootDirectory
        {
            get { return (Guid)GetValue(RootDirectoryProperty); }
            set { SetValue(RootDirectoryProperty, value); }
        }

        private static readonly DependencyProperty PreferredInterfaceModuleProperty =
            DependencyProperty.Register("PreferredInterfaceModule", typeof(Guid), typeof(UnitInterfaceModuleDeviceCombo), new PropertyMetadata(Guid.Empty));
        public Guid PreferredInterfaceModule
        {
            get { return (Guid)GetValue(PreferredInterfaceModuleProperty); }
            set { SetValue(PreferredInterfaceModuleProperty, value); }
        }

        private static readonly DependencyProperty PreferredUnitProperty =
            DependencyProperty.Register("PreferredUnit", typeof(Guid), typeof(UnitInterfaceModuleDeviceCombo), new PropertyMetadata(Guid.Empty));
        public Guid PreferredUnit
        {
            get { return (Guid)GetValue(PreferredUnitProperty); }
            set { SetValue(PreferredUnitProperty, value); }
        }

        /// <summary>
        /// Set while a cleared selection is pushed into SelectedDevice, so OnSelectionChanged does
        /// not also raise SelectedDeviceChanged.
        /// </summary>
        private bool m_isRefreshing;
        private static readonly DependencyProperty SelectedDeviceProperty =
            DependencyProperty.Register("SelectedDevice", typeof(Guid), typeof(UnitInterfaceModuleDeviceCombo), 
                                        new PropertyMetadata(Guid.Empty, OnPropertySelectedDeviceChanged));
        public Guid SelectedDevice
        {
            get { return (Guid)GetValue(SelectedDeviceProperty); }
            set { SetValue(SelectedDeviceProperty, value); }
        }
        public event EventHandler SelectedDeviceChanged;

        private static void OnPropertySelectedDeviceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var combo = sender as UnitInterfaceModuleDeviceCombo;
            if (combo != null)
                combo.OnSelectedDeviceChanged();
        }

        /// <summary>
        /// Expansion is chained: access manager, then preferred unit, then the preferred module's
        /// parent, then the module itself. Each step starts only after the previous ExpandAsync
        /// completes and that item actually ended up expanded.
        /// </summary>
        protected override void OnBrowserRefreshed(IAsyncResult ar)
        {
            base.OnBrowserRefreshed(ar);

            // Last step; expands every tree item matching the preferred module.
            Action interfaceExpandedCallback = () =>
            {
                if (PreferredInterfaceModule != Guid.Empty)
                {
                    IList<BrowserItem> interfaceModules = GetItem(PreferredInterfaceModule);
                    if (interfaceModules != null && interfaceModules.Count >= 1)
                        foreach (BrowserItem preferredInterfaceModule in interfaceModules)
                        {
                            preferredInterfaceModule.BeginExpand();
                        }
                }
            };

            // Expands the preferred module's parent first so the module has a tree item to expand.
            // With no known parent, or no tree item for it, the module is expanded directly.
            Action parentInterfaceExpandedCallback = () =>
            {
                var interfaceExpanded = false;
                if (PreferredInterfaceModule != Guid.Empty)
                {
                    IBOInterfaceModule preferredInterfaceModule = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(PreferredInterfaceModule);
                    if (preferredInterfaceModule != null && preferredInterfaceModule.ParentInterfaceModule != Guid.Empty)
                    {
                        IList<BrowserItem> parentInterfaceModules = GetItem(preferredInterfaceModule.ParentInterfaceModule);
                        if(parentInterfaceModules != null && parentInterfaceModules.Count >= 1)
                        {
                            interfaceExpanded = true;
                            foreach (var browserItem in parentInterfaceModules)
                            {
                                // The completion callback may run off the UI thread, so tree items
                                // are only touched through the Dispatcher.
                                Callflow.BeginExecuteNow(browserItem.ExpandAsync(), (asyncResult) =>
                                {
                                    Action interfaceFound = () => { if (browserItem.IsExpanded) interfaceExpandedCallback(); };
                                    if (Dispatcher.CheckAccess())
                                        interfaceFound();
                                    else
                                        Dispatcher.BeginInvoke(interfaceFound);
                                });
                            }
                        }
                    }
                }

                if (!interfaceExpanded)
                {
                    Action interfaceExpand = interfaceExpandedCallback;
                    if (Dispatcher.CheckAccess())
                        interfaceExpand();
                    else
                        Dispatcher.BeginInvoke(interfaceExpand);
                }
            };

            // Expands every tree item for the preferred unit, then moves on to the interface
            // modules.
            Action accessManagerExpandedCallback = () =>
            {
                if (PreferredUnit != Guid.Empty)
                {
                    IList<BrowserItem> accessManagerItems = GetItem(PreferredUnit);
                    if (accessManagerItems != null && accessManagerItems.Count >= 1)
                    {
                        foreach (BrowserItem accessManager in accessManagerItems)
                        {
                            // Local copy so each completion callback keeps the item it was started
                            // for.
                            var browserItemCopy = accessManager;
                            Callflow.BeginExecuteNow(browserItemCopy.ExpandAsync(), (asyncResult) =>
                            {
                                Action interfaceFound = () => { if (browserItemCopy.IsExpanded) parentInterfaceExpandedCallback(); };
                                if (Dispatcher.CheckAccess())
                                    interfaceFound();
                                else
                                    Dispatcher.BeginInvoke(interfaceFound);
                            });
                        }
                    }
                };
            };

            // The chain starts only when exactly one tree item matches the access manager; none or
            // several leave the tree as it is.
            if (AccessManagerId != Guid.Empty)
            {
                IList<BrowserItem> accessManagers = GetItem(AccessManagerId);
                if (accessManagers != null && accessManagers.Count == 1)
                {
                    BrowserItem accessManager = accessManagers[0];

                    Callflow.BeginExecuteNow(accessManager.ExpandAsync(), (asyncResult) =>
                    {
                        // Always queued on the Dispatcher, even when already on the UI thread.
                        Dispatcher.BeginInvoke(new Action(() => { if (accessManager.IsExpanded) accessManagerExpandedCallback(); }));
                    });
                }
            }
        }

        protected override void OnBrowserSelectionCleared(object sender, EventArgs e)
        {
            // Setting SelectedDevice pushes Guid.Empty back into SelectedEntity; the flag keeps
            // that from raising the event a second time, since it is raised just below.
            m_isRefreshing = true;
            base.OnBrowserSelectionCleared(sender, e);
            SelectedDevice = Guid.Empty;
            if (SelectedDeviceChanged != null) SelectedDeviceChanged(this, e);
            m_isRefreshing = false;
        }

        /// <summary>
        /// Mirrors an outside SelectedDevice into the browser. The equality check stops the two
        /// properties from updating each other in a loop.
        /// </summary>
        private void OnSelectedDeviceChanged()
        {
            if (!SelectedDevice.Equals(SelectedEntity))
                SelectedEntity = SelectedDevice;
        }

        /// <summary>
        /// Mirrors a user pick into SelectedDevice and raises the event only when the value
        /// actually changes.
        /// </summary>
        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            if (!m_isRefreshing)
            {
                if (!SelectedDevice.Equals(SelectedEntity))
                {
                    SelectedDevice = SelectedEntity;
                    if (SelectedDeviceChanged != null)
                        SelectedDeviceChanged(this, new EventArgs());
                }
            }
        }
    }
}
