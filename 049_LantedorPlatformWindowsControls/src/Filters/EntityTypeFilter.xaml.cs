namespace Lantedor.Platform.Windows.Controls.Filters
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Windows.Data.Criterias;
    using Lantedor.Synergis.Windows.Data.Enums;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using Lantedor.Utils;

    /// <summary>
    /// EntityType Filter
    /// </summary>
    public partial class EntityTypeFilter
    {
        #region Fields
        /// <summary>
        /// A list of all items
        /// </summary>
        private readonly ObservableCollection<EnumerationItem> m_items = new ObservableCollection<EnumerationItem>();

        /// <summary>
        /// List of mask
        /// </summary>
        private readonly Dictionary<EntityType, List<byte>> m_maskList = new Dictionary<EntityType, List<byte>>();

        /// <summary>
        /// Type of the enum
        /// </summary>
        private Type m_typeEnum = typeof(EntityType);

        /// <summary>
        /// Collection view used for automatic sorting.
        /// </summary>
        private ListCollectionView m_view;
        #endregion

        #region Properties
        /// <summary>
        /// Gets a value indicating whether the filter is vertically stretchable.
        /// NOTE: This property is used by WPF, don't rename it.
        /// </summary>
        /// <value>
        /// <c>true</c> if the filter displayed as a row is vertically stretchable; otherwise, <c>false</c>.
        /// </value>
        public override bool IsStretchable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the collection view for this filter. Each item in the collection is a <see cref="EnumerationItem"/>
        /// </summary>
        public ListCollectionView Items
        {
            get { return (ListCollectionView)m_lvEnums.ItemsSource; }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityTypeFilter"/> class.
        /// </summary>
        public EntityTypeFilter()
        {
            InitializeComponent();

            // The view sorts by Priority then Name; access point subtype items are built with -1,
            // so if that argument is the priority they list ahead of the plain entity types.
            m_view = new ListCollectionView(m_items);
            m_view.SortDescriptions.Add(new SortDescription("Priority", ListSortDirection.Ascending));
            m_view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            m_lvEnums.ItemsSource = m_view;

            // Handlers are attached per item as items are added, so each later check or uncheck
            // refreshes Value.
            m_items.CollectionChanged += OnCollectionItems_CollectionChanged;
        }

        /// <summary>
        /// Releases the event handlers registered on the items.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // Detaching from every item as well as the collection keeps the items from holding
                // this control through its handler.
                m_items.CollectionChanged -= OnCollectionItems_CollectionChanged;
                foreach (EnumerationItem item in m_items)
                {
                    item.IsSelectedChanged -= OnItemIsSelectedChanged;
                }
            }
        }

        #region Events handlers
        /// <summary>
        /// Raises the <see cref="E:Lantedor.Platform.Windows.Controls.Filters.FilterBase.ValueChanged" /> event.
        /// </summary>
        protected override void OnValueChanged()
        {
            base.OnValueChanged();

            UpdateSummary();
        }

        /// <summary>
        /// Called when the check all button is clicked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonCheckAllClick(object sender, RoutedEventArgs e)
        {
            // Each assignment raises IsSelectedChanged, so checking all items refreshes Value once
            // per item rather than once in total.
            foreach (EnumerationItem item in m_items)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Called when the check none button is clicked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonCheckNoneClick(object sender, RoutedEventArgs e)
        {
            foreach (EnumerationItem item in m_items)
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Called when the collection of item changes to register/unregister event handlers on the items.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Collection changed event args.</param>
        private void OnCollectionItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled. A Clear raises Reset with no old items, which is
            // why SetParameters detaches handlers before clearing.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (EnumerationItem item in e.NewItems)
                    {
                        item.IsSelectedChanged += OnItemIsSelectedChanged;
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (EnumerationItem item in e.OldItems)
                    {
                        item.IsSelectedChanged -= OnItemIsSelectedChanged;
                    }

                    break;
            }
        }

        /// <summary>
        /// Called when one of the item is checked in the list.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event args</param>
        private void OnItemIsSelectedChanged(object sender, EventArgs e)
        {
            RefreshValue();
        }
        #endregion

        /// <summary>
        /// Resets the filter.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // Every item is unchecked first; the per-item handlers then refresh Value, and Value
            // is set to null afterwards so the reset ends with no value.
            SetSelectedItems(null);
            Value = null;
        }

        /// <summary>
        /// Adds a mask for an <see cref="EntityType"/> item
        /// </summary>
        /// <param name="type">The type of item</param>
        /// <param name="subTypeMaskList">A list of subtype mask used for the item type stored into <see cref="EnumerationItem"/></param>
        public void SetEntityTypeMask(EntityType type, IList<byte> subTypeMaskList)
        {
            // A mask list is created when the type is missing or mapped to null, and masks are
            // merged without duplicates, so repeated calls add to the masks rather than replace
            // them.
            if (!m_maskList.ContainsKey(type))
            {
                m_maskList.Add(type, new List<byte>());
            }
            else if (m_maskList[type] == null)
            {
                m_maskList[type] = new List<byte>();
            }

            foreach (byte mask in subTypeMaskList)
            {
                if (!m_maskList[type].Contains(mask))
                {
                    m_maskList[type].Add(mask);
                }
            }
        }

        /// <summary>
        /// With no parameters, or a first parameter that is not an array, every EntityType is
        /// offered. An array limits the list to its types, and each type is still dropped when its
        /// feature is unavailable.
        /// </summary>
        public override void SetParameters(params object[] objParams)
        {
            foreach (EnumerationItem item in m_items)
            {
                // Handlers must be detached before Clear, because Clear raises Reset and the
                // collection handler never sees those items.
                item.IsSelectedChanged -= OnItemIsSelectedChanged;
            }

            m_items.Clear();

            List<EntityType> lstTypes = null;

            if (objParams == null || objParams.Length == 0)
            {
                // All values allowed
                lstTypes = new List<EntityType>();
                foreach (Enum item in Enum.GetValues(typeof(EntityType)))
                {
                    lstTypes.Add((EntityType)item);
                }
            }
            else
            {
                if (objParams[0] is System.Array)
                {
                    // Filtered values
                    Array arrParams = (Array)objParams[0];
                    lstTypes = new List<EntityType>(arrParams.Length);
                    // The foreach casts each element, so an array holding anything other than
                    // EntityType values throws here.
                    foreach (EntityType type in arrParams)
                    {
                        lstTypes.Add(type);
                    }

                    if (m_maskList != null && m_maskList.Count > 0)
                    {
                        foreach (EntityType type in m_maskList.Keys)
                        {
                            // The condition checks for AccessPoint in the list, not the masked
                            // type itself. A masked type is replaced by subtype items only while
                            // AccessPoint is still present.
                            if (lstTypes.Contains(EntityType.AccessPoint) && m_maskList[type] != null && m_maskList[type].Count > 0)
                            {
                                lstTypes.Remove(type);
                                // GetSubTypeItems builds items only for AccessPoint, so a masked
                                // type other than AccessPoint is removed and gets no replacement
                                // items.
                                IList<EnumerationItem> result = GetSubTypeItems(type, m_maskList[type]);
                                foreach (EnumerationItem item in result)
                                {
                                    m_items.Add(item);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // All values allowed
                    lstTypes = new List<EntityType>();
                    foreach (Enum item in Enum.GetValues(typeof(EntityType)))
                    {
                        lstTypes.Add((EntityType)item);
                    }
                }

                foreach (EntityType type in lstTypes)
                {
                    EnumerationItem item = EnumerationItem.BuildEnumerationItem(type);
                    if (item != null && FeatureAvailabilityManager.Instance.IsAvailable(type))
                    {
                        m_items.Add(item);
                    }
                }

                // The throw happens only on the array and non-array branches; an empty parameter
                // list never reaches this check.
                if (m_items.Count == 0)
                {
                    throw new NotSupportedException("The specified type is not supported");
                }
            }
        }

        #region Override from base class
        /// <summary>
        /// Initializes the value based on the <see cref="FilterBase.Value"/> member.
        /// </summary>
        protected override void InitializeValue()
        {
            SetSelectedItems(Value as IList);
            UpdateSummary();
        }

        /// <summary>
        /// Refreshes the value according to the control values
        /// </summary>
        protected override void RefreshValue()
        {
            base.RefreshValue();

            Value = GetSelectedItems();
        }

        /// <summary>
        /// Updates the warnings or any sub filter logic after a value has been set
        /// </summary>
        protected override void UpdateWarnings()
        {
            Warnings.Clear();

            IList selectedItems = Value as IList;

            if (IsApplied && selectedItems != null && selectedItems.Count == 0)
            {
                Warnings.Add(new Warning(Title, TLanguage.GetString(4221)));
            }
        }

        /// <summary>
        /// Validates the state for the current filter
        /// </summary>
        protected override void ValidateState()
        {
            IList selectedItems = Value as IList;
            IsStateValid = selectedItems != null && selectedItems.Count > 0;
        }
        #endregion

        private IList GetSelectedItems()
        {
            string singleSelectionText;
            return this.GetSelectedItems(out singleSelectionText);
        }

        /// <summary>
        /// Gets the selected item in a filtered list according to the <see cref="Type"/>
        /// </summary>
        /// <returns>A filtered list containg the selected items</returns>
        private IList GetSelectedItems(out string singleSelectionText)
        {
            singleSelectionText = string.Empty;

            // m_typeEnum is always EntityType here, so a typed List<EntityType> is built and null
            // is never returned.
            if (this.m_typeEnum.IsEnum)
            {
                Type type = typeof(List<>);
                Type genericType = type.MakeGenericType(this.m_typeEnum);
                IList selectedItems = (IList)Activator.CreateInstance(genericType);

                foreach (EnumerationItem item in this.m_items)
                {
                    if (item.IsSelected)
                    {
                        // With a single selection this holds that item's name. With several, it
                        // ends as the name of the last selected item in m_items order.
                        singleSelectionText = item.Name;
                        // Subtype items report their parent type, so checking two access point
                        // subtypes adds EntityType.AccessPoint twice.
                        selectedItems.Add(item.ParentType == null ? item.Value : item.ParentType);
                    }
                }

                return selectedItems;
            }

            return null;
        }

        private IList<EnumerationItem> GetSubTypeItems(EntityType type, IList<byte> subTypes)
        {
            IList<EnumerationItem> items = new List<EnumerationItem>();

            if (type == EntityType.AccessPoint)
            {
                foreach (byte mask in subTypes)
                {
                    // Mask bytes that do not cast to a known AccessPointType are skipped rather
                    // than shown as Unknown.
                    AccessPointType accessPointType = EnumHelper.SafeCast<AccessPointType>(mask, AccessPointType.Unknown);
                    if (accessPointType != AccessPointType.Unknown)
                    {
                        AccessPointTypeDefinition accessPointDefinition = GlobalTypes.GetAccessPointDefinition(accessPointType);
                        string name = TLanguage.GetString(accessPointDefinition.NameResourceID);
                        items.Add(new EnumerationItem(name, accessPointType, EntityType.AccessPoint, accessPointType.GetSmallImage(), -1));
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Sets the state of checked and un checked items in the list
        /// </summary>
        /// <param name="lst">List of item to be checked</param>
        private void SetSelectedItems(IList lst)
        {
            foreach (EnumerationItem item in m_items)
            {
                // The match is on item.Value, or on the parent type for a subtype item, matching
                // the values reported by GetSelectedItems.
                item.IsSelected = lst != null && lst.Contains(item.ParentType == null ? item.Value : item.ParentType);
            }
        }

        /// <summary>
        /// Updates the summary display label.
        /// </summary>
        protected override void UpdateSummary()
        {
            string singleSelectionText;
            IList selection = this.GetSelectedItems(out singleSelectionText);

            if (selection == null || selection.Count == 0)
            {
                Summary = null;
                // With nothing selected, Summary is cleared and ShortSummary becomes a resource
                // text plus the lower-cased title. With no title it is that text and a trailing
                // space.
                ShortSummary = TLanguage.GetString(5712) + " " + (string.IsNullOrEmpty(Title) ? null : Title.ToLower());
            }
            else
            {
                if (selection.Count == 1)
                {
                    // Count is taken from the list, which may repeat AccessPoint, so selecting two
                    // subtypes gives count 2 and the count text rather than one name.
                    Summary = singleSelectionText;
                }
                else
                {
                    Summary = string.Format(TLanguage.GetString(1811), selection.Count);
                }
            }
        }
    }
}
