using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using Lantedor.Epsilon.ModuleAccessControl.Dialogs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.AccessControl.Module.Configurations.AccessControlUnit
{
    /// <summary>
    /// Item describing an InterfaceModule.
    /// </summary>
    public sealed class InterfaceModuleItem : DeviceItem
    {
        #region Fields

        private readonly ObservableCollection<DeviceItem> m_childItems;
        private readonly ReadOnlyObservableCollection<DeviceItem> m_childItemsReadOnly;

        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="proxy">The proxy the previous was created with.</param>
        /// <param name="entityGuid">The entity guid of the previous item.</param>
        public InterfaceModuleItem(IDatastoreProxy proxy, Guid entityGuid)
            : base(proxy, entityGuid)
        {
            m_childItems = new ObservableCollection<DeviceItem>();
            m_childItemsReadOnly = new ReadOnlyObservableCollection<DeviceItem>(m_childItems);

            // The default view is shared by anything else bound to m_childItems, so the sort added
            // here applies there too.
            ChildrenView = CollectionViewSource.GetDefaultView(m_childItems);
            // Children sort by SortingName, whose encoded digits give natural order, e.g. "Reader
            // 2" before "Reader 10".
            ChildrenView.SortDescriptions.Add(new SortDescription("SortingName", ListSortDirection.Ascending));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Child items of the module.
        /// </summary>
        public ReadOnlyObservableCollection<DeviceItem> Children => m_childItemsReadOnly;

        /// <summary>
        /// Collection view of the child items.
        /// </summary>
        public ICollectionView ChildrenView
        {
            get; private set;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Adds a child item.
        /// </summary>
        public void AddChild(DeviceItem childItem)
        {
            m_childItems.Add(childItem);
            // Refresh re-sorts because SortingName can change after the child is added.
            ChildrenView.Refresh();
        }

        /// <summary>
        /// Removes a child device.
        /// </summary>
        /// <param name="childGuid">Child entity guid to remove.</param>
        public void RemoveChild(Guid childGuid)
        {
            // Removes every child with that guid, including duplicates; an unknown guid removes
            // nothing.
            m_childItems.RemoveAll(c => c.Guid == childGuid);
            ChildrenView.Refresh();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Retrieves the name of the device.
        /// </summary>
        protected override string RetrieveName()
        {
            string name = base.RetrieveName();
            // This overwrites the "Device" sorting name set by the base call, so modules sort
            // under "Interface". The base trimming still applies to the returned name.
            SortingName = "Interface" + ReplaceNumberDigitsWithSortableString(name);
            return name;
        }

        #endregion
    }
}
