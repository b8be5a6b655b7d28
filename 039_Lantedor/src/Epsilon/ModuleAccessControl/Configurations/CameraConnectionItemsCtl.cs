/*
 * A list control that generates CameraConnectionCtl containers and relays their Edit, Remove and
 * SelectionChanged events through its own ItemEdit, ItemRemoved and ItemSelectionChanged events.
 * Relaying starts only when OnItemInserted is called for a container. DisposeItems later detaches
 * those handlers through each CameraConnection's Control and disposes the connection.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    using Lantedor.Platform.Windows.Controls;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class CameraConnectionItemsCtl : ItemsControl, IDisposable
    {
        /// <summary>
        /// Set on every Dispose call, so once it is true, later Dispose(true) calls skip
        /// DisposeItems.
        /// </summary>
        private bool m_disposed;

        public event EventHandler ItemEdit;
        public event EventHandler ItemRemoved;
        public event EventHandler<CameraConnectionCtl.CameraConnectionSelectionChangedEventArgs> ItemSelectionChanged;

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected void Dispose(bool disposing)
        {
            if (disposing && !this.m_disposed)
            {
                this.DisposeItems();
            }

            this.m_disposed = true;
        }

        /// <summary>
        /// Must be called for each inserted container, or its events never reach this control's
        /// listeners; a null container is ignored.
        /// </summary>
        public void OnItemInserted(CameraConnectionCtl connectionCtl)
        {
            if (connectionCtl != null)
            {
                connectionCtl.Remove += InvokeRemoveItem;
                connectionCtl.SelectionChanged += InvokeItemSelectionChanged;
                connectionCtl.Edit += InvokeItemEdit;
            }
        }

        /// <summary>
        /// Returns at once when ItemsSource is null. Handlers are detached only from the control
        /// each item currently references.
        /// </summary>
        public void DisposeItems()
        {
            if (this.ItemsSource == null)
            {
                return;
            }

            // Only CameraConnection entries are unhooked and disposed; other entries are skipped.
            foreach (var itemSource in this.ItemsSource)
            {
                if (itemSource is CameraConnection connection)
                {
                    if (connection.Control != null)
                    {
                        connection.Control.Remove -= InvokeRemoveItem;
                        connection.Control.SelectionChanged -= InvokeItemSelectionChanged;
                        connection.Control.Edit -= InvokeItemEdit;
                    }

                    connection.Dispose();
                }
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each generated container receives this control through its constructor.
            return new CameraConnectionCtl(this);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already CameraConnectionCtl instances are used as their own
            // containers instead of being wrapped.
            return (item is CameraConnectionCtl);
        }

        private void InvokeItemEdit(object sender, EventArgs e)
        {
            if (ItemEdit != null)
            {
                // The original sender is passed on, so handlers can tell which item raised the
                // event.
                this.ItemEdit(sender, e);
            }
        }

        private void InvokeItemSelectionChanged(object sender, CameraConnectionCtl.CameraConnectionSelectionChangedEventArgs e)
        {
            var selector = sender as ComboEntityBrowser;
            // A cleared selection, where SelectedEntity is Guid.Empty, is not forwarded, and
            // neither is a sender that is not a ComboEntityBrowser.
            if (selector == null || selector.SelectedEntity == Guid.Empty)
            {
                return;
            }

            if (this.ItemSelectionChanged != null)
            {
                this.ItemSelectionChanged(sender, e);
            }
        }

        private void InvokeRemoveItem(object sender, EventArgs e)
        {
            if (this.ItemRemoved != null)
            {
                this.ItemRemoved(sender, e);
            }
        }
    }
}
