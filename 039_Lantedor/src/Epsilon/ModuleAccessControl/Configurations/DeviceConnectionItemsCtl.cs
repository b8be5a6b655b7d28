using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Items control dedicated to display a list of <see cref="DeviceConnection"/> users controls.
    /// This container injects all the events needed to perform intricate inter-items communication.
    /// </summary>
    public sealed class DeviceConnectionItemsCtl : ItemsControl, IDisposable
    {
        /// <summary>
        /// Access manager identifier.
        /// </summary>
        public static readonly DependencyProperty AccessManagerIdProperty = DependencyProperty.Register(
            "AccessManagerId",
            typeof (Guid),
            typeof (DeviceConnectionItemsCtl),
            new PropertyMetadata(Guid.Empty, OnPropertyAccessManagerIdChanged));

        /// <summary>
        /// Preferred interface module identifier.
        /// </summary>
        public static readonly DependencyProperty PreferredInterfaceModuleProperty = DependencyProperty.Register(
            "PreferredInterfaceModule",
            typeof (Guid),
            typeof (DeviceConnectionItemsCtl),
            new PropertyMetadata(Guid.Empty, OnPropertyPreferredInterfaceModuleChanged));

        /// <summary>
        /// Preferred unit identifier.
        /// </summary>
        public static readonly DependencyProperty PreferredUnitProperty = DependencyProperty.Register(
            "PreferredUnit",
            typeof (Guid),
            typeof (DeviceConnectionItemsCtl),
            new PropertyMetadata(Guid.Empty, OnPropertyPreferredUnitChanged));

        private bool m_disposed;

        /// <summary>
        /// Gets or sets the Access manager identifier.
        /// This property is inherited by the underlying user control properties.
        /// </summary>
        public Guid AccessManagerId
        {
            // The value defaults to Guid.Empty until it is set, and that default is what new items
            // receive.
            get { return (Guid)GetValue(AccessManagerIdProperty); }
            set { SetValue(AccessManagerIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the preferred interface module.
        /// This property is inherited by the underlying user control properties.
        /// </summary>
        public Guid PreferredInterfaceModule
        {
            get { return (Guid)GetValue(PreferredInterfaceModuleProperty); }
            set { SetValue(PreferredInterfaceModuleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the preferred unit.
        /// This property is inherited by the underlying user control properties.
        /// </summary>
        public Guid PreferredUnit
        {
            get { return (Guid)GetValue(PreferredUnitProperty); }
            set { SetValue(PreferredUnitProperty, value); }
        }

        /// <summary>
        /// Fired only when a user control is inserted in the internal collection.
        /// </summary>
        public event EventHandler ItemAdded;

        /// <summary>
        /// The item removed.
        /// </summary>
        public event EventHandler ItemRemoved;


        /// <summary>
        /// Fired when the selection of an item changed.
        /// </summary>
        public event EventHandler ItemSelectionChanged;

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the items when disposing.
        /// </summary>
        /// <param name="disposing">The disposing.</param>
        public void Dispose(bool disposing)
        {
            // Items are released only on the first call with disposing set to true.
            if (disposing && m_disposed == false)
            {
                DisposeItems();
            }

            // The flag is set even when disposing is false, so a later Dispose(true) will not
            // release the items.
            m_disposed = true;
        }

        /// <summary>
        /// Propagates the new access manager identifier to the items.
        /// <paramref name="d"/>
        /// <paramref name="e"/>
        /// </summary>
        private static void OnPropertyAccessManagerIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This is a static dependency property callback. The cast guards against the callback
            // being invoked for an owner of another type.
            var newCtl = d as DeviceConnectionItemsCtl;
            if (newCtl != null)
            {
                newCtl.OnAccessManagerIdChanged();
            }
        }

        /// <summary>
        /// Propagates the new preferred unit to the items.
        /// <paramref name="d"/>
        /// <paramref name="e"/>
        /// </summary>
        private static void OnPropertyPreferredUnitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newCtl = d as DeviceConnectionItemsCtl;
            if (newCtl != null)
            {
                newCtl.OnPreferredUnitChanged();
            }
        }

        /// <summary>
        /// Propagates the new preferred interface module to the items.
        /// <paramref name="d"/>
        /// <paramref name="e"/>
        /// </summary>
        private static void OnPropertyPreferredInterfaceModuleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newCtl = d as DeviceConnectionItemsCtl;
            if (newCtl != null)
            {
                newCtl.OnPreferredInterfaceModuleChanged();
            }
        }

        /// <summary>
        /// Raises the <see cref="ItemAdded" /> event.
        /// </summary>
        /// <param name="connection">The added device connection</param>
        public void OnItemInserted(DeviceConnection connection)
        {
            if (connection == null || connection.Control == null)
                return;

            // ItemAdded is raised before the initial identifiers are copied, so handlers see the
            // control with whatever values it held before insertion. The sender is the
            // DeviceConnection itself, not this control.
            InvokeItemAdded(connection);

            // Provide initial value
            connection.Control.AccessManagerId = AccessManagerId;
            connection.Control.PreferredUnit = PreferredUnit;
            connection.Control.PreferredInterfaceModule = PreferredInterfaceModule;

            // Attach the events
            connection.Control.Remove += InvokeRemoveItem;
            // These subscriptions are undone in DisposeItems. The forwarded events keep the item's
            // original sender, so listeners on this control identify the item from the sender.
            connection.Control.SelectionChanged += InvokeItemSelectionChanged;
        }

        /// <summary>
        /// Applies the access manager identifier to the underlying user controls.
        /// </summary>
        private void OnAccessManagerIdChanged()
        {
            if (ItemsSource == null)
                return;

            // This walks ItemsSource rather than Items, so only bound data is updated. Every entry
            // must be a DeviceConnection or null; any other type makes the cast in the foreach
            // throw. Null entries and entries without a control are skipped.
            foreach (DeviceConnection connection in ItemsSource)
            {
                if (connection == null || connection.Control == null)
                    continue;

                connection.Control.AccessManagerId = AccessManagerId;
            }
        }

        /// <summary>
        /// Applies the preferred unit to the underlying user controls.
        /// </summary>
        private void OnPreferredUnitChanged()
        {
            if (ItemsSource == null)
                return;

            // The same rules as for the access manager apply: entries are cast to
            // DeviceConnection, and null entries or entries without a control are skipped.
            foreach (DeviceConnection connection in ItemsSource)
            {
                if (connection == null || connection.Control == null)
                    continue;

                connection.Control.PreferredUnit = PreferredUnit;
            }
        }

        /// <summary>
        /// Applies the preferred interface module to the underlying user controls.
        /// </summary>
        private void OnPreferredInterfaceModuleChanged()
        {
            if (ItemsSource == null)
                return;

            // The same rules as for the access manager apply: entries are cast to
            // DeviceConnection, and null entries or entries without a control are skipped.
            foreach (DeviceConnection connection in ItemsSource)
            {
                if (connection == null || connection.Control == null)
                    continue;

                connection.Control.PreferredInterfaceModule = PreferredInterfaceModule;
            }
        }

        /// <summary>
        /// Detaches the events of each item and calls its dispose method.
        /// </summary>
        public void DisposeItems()
        {
            if (ItemsSource == null)
                return;

            // The handlers are detached before each item is disposed, so a disposed control cannot
            // raise events through this container. Entries with a null control are still disposed.
            foreach (DeviceConnection connection in ItemsSource)
            {
                if (connection != null)
                {
                    if (connection.Control != null)
                    {
                        connection.Control.Remove -= InvokeRemoveItem;
                        connection.Control.SelectionChanged -= InvokeItemSelectionChanged;
                    }

                    connection.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Defines what user controls should be displayed for the items.
        /// </summary>
        /// <returns>
        /// The user control used as item container.
        /// </returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each generated container receives this control as its owner.
            return new DeviceConnectionCtl(this);
        }

        /// <summary>
        /// Verifies whether the specified user control is owned by the items container on not.
        /// <paramref name="item" />.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the control corresponds to the items container control
        /// </returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // An item that is already a DeviceConnectionCtl is used as its own container. It
            // therefore never goes through the constructor that receives this control.
            return item is DeviceConnectionCtl;
        }

        /// <summary>
        /// Invokes the <see cref="ItemAdded" /> event.
        /// <param name="item">The item.</param>
        /// </summary>
        private void InvokeItemAdded(object item)
        {
            // The delegate is copied to a local so that a handler removed between the null check
            // and the call cannot cause a null invocation.
            var eventRef = ItemAdded;
            if (eventRef != null)
            {
                eventRef(item, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Invokes the item selection changed event.
        /// <paramref name="sender" />
        /// <paramref name="e" />.
        /// </summary>
        private void InvokeItemSelectionChanged(object sender, EventArgs e)
        {
            // The delegate is copied to a local for the same reason as in InvokeItemAdded.
            var eventRef = ItemSelectionChanged;
            if (eventRef != null)
            {
                eventRef(sender, e);
            }
        }

        /// <summary>
        /// Invokes the item removed event.
        /// <paramref name="sender" />
        /// <paramref name="e" />.
        /// </summary>
        private void InvokeRemoveItem(object sender, EventArgs e)
        {
            // The delegate is copied to a local for the same reason as in InvokeItemAdded.
            var eventRef = ItemRemoved;
            if (eventRef != null)
            {
                eventRef(sender, e);
            }
        }
    }
}
