using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Filter control to select an access point group, one of its door sides or floors, and a date
    /// </summary>
    public partial class TroubleshooterFilter : FilterBase
    {
        /// <summary>
        /// Guid of the access point group whose door sides or floors are listed; it is Guid.Empty
        /// when nothing is selected.
        /// </summary>
        public static readonly DependencyProperty AccessPointGroupProperty = DependencyProperty.Register("AccessPointGroup", typeof(Guid), typeof(TroubleshooterFilter));

        public Guid AccessPointGroup
        {
            get { return (Guid)GetValue(AccessPointGroupProperty); }
            private set { SetValue(AccessPointGroupProperty, value); }
        }

        /// <summary>
        /// Sorted view over the access points shown in the combobox.
        /// </summary>
        private readonly ICollectionView m_objView;

        /// <summary>
        /// Current filter data of this control.
        /// </summary>
        private TroubleshooterFilterData m_objValue = new TroubleshooterFilterData();

        /// <summary>
        /// Source to bind the item source of the door side/floor combobox.
        /// </summary>
        private readonly ObservableCollection<AccessPointItem> m_colAccessPoints =
            new ObservableCollection<AccessPointItem>();


        /// <summary>
        /// Access points of the selected access point group.
        /// The collection dictionary gives us fast retrieval of access points by guids.
        /// </summary>
        private readonly Dictionary<Guid, AccessPointItem> m_dicAccessPoints =
            new Dictionary<Guid, AccessPointItem>();

        /// <summary>
        /// Constructor
        /// </summary>
        public TroubleshooterFilter()
        {
            InitializeComponent();

            IsCollapsable = false;

            //Sortable collection view
            m_objView = CollectionViewSource.GetDefaultView(m_colAccessPoints);
            // Items are sorted by Order. A door's credential side gets 0 and its exit side gets 1,
            // so the credential side is listed first, and elevator floors follow their logical
            // order.
            m_objView.SortDescriptions.Add(new SortDescription("Order", ListSortDirection.Ascending));

            m_comboDoorSide.ItemsSource = m_objView;

            // The filter starts applied and expanded but invalid, and it stays invalid until a
            // group with at least one usable door side or floor is selected.
            IsApplied = true;
            IsExpanded = true;
            IsStateValid = false;
        }

        /// <summary>
        /// Initialise the entity server browser.
        /// </summary>
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);
            m_entityBrowser.Initialize(Workspace);
            m_entityBrowser.AllowSynchronizedEntities = false;

            ((ICollection<EntityType>)m_entityBrowser.EntityTypes).Clear();
            m_entityBrowser.SelectableEntityTypes.Clear();
            m_entityBrowser.SelectableEntityTypes.Add(EntityType.AccessPointGroup);
            m_entityBrowser.SelectableEntityTypes.Add(EntityType.Elevator);
            m_entityBrowser.Refresh();

            // The converters used by the combobox template need the workspace to resolve entity
            // names.
            if (m_grid.Resources["EntityToNameConverter"] is EntityToNameConverter objEntityToNameConverter)
            {
                objEntityToNameConverter.Initialize(workspace);
            }
            if (m_grid.Resources["IsValidEntityGuidConverter"] is IsValidEntityGuidConverter objIsValidEntityConverter)
            {
                objIsValidEntityConverter.Initialize(workspace);
            }
        }

        /// <summary>
        /// Reset method.
        /// </summary>
        public override void Reset()
        {
            m_entityBrowser.ClearFilter();
            m_entityBrowser.SelectEntity(Guid.Empty);
            m_entityBrowser.Refresh();

            AccessPointGroup = Guid.Empty;

            m_colAccessPoints.Clear();
            m_dicAccessPoints.Clear();

            Summary = string.Empty;
            m_comboDoorSide.IsEnabled = false;
            // The timestamp is reset to the current local time, matching a new
            // TroubleshooterFilterData.
            m_dtTimestamp.Value = DateTime.Now;

            Value = null;
            IsStateValid = false;
        }

        /// <summary>
        /// InitializeValue method
        /// </summary>
        protected override void InitializeValue()
        {
            // Value is expected to be a TroubleshooterFilterData here; the cast throws for any
            // other type.
            m_objValue = (TroubleshooterFilterData)Value;

            m_dtTimestamp.Value = m_objValue.Timestamp;

            // Selecting the saved group raises the browser's selection event, which rebuilds the
            // combobox and tries to reselect the saved access point.
            m_entityBrowser.SelectEntity(m_objValue.AccessPointGroup);
            ShortSummary = TLanguage.GetString(5712);
        }

        /// <summary>
        /// Populate the combobox with door sides and floors
        /// </summary>
        /// <param name="guid"></param>
        private void PopulateDoorSideFloorCombo(Guid guid)
        {
            AccessPointGroup = guid;

            var objGroup = Proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOAccessPointGroup>(guid);
            if (objGroup != null)
            {
                Summary = objGroup.Name;
                m_comboDoorSide.IsEnabled = true;

                // Clearing the list raises the combobox selection event, which overwrites the saved
                // access point, so it is kept here first.
                Guid guidSavedAccessPoint = m_objValue.AccessPoint;

                m_colAccessPoints.Clear();
                m_dicAccessPoints.Clear();

                // The HashSet drops duplicate child guids, so the dictionary Add below cannot
                // throw on a repeated key.
                var children = new HashSet<Guid>(objGroup.Children);

                //Get the access points
                var lGuids = new EntityGuidQuery();
                foreach (var guidAP in children)
                {
                    // All children are queried in one batch before they are read one by one below.
                    lGuids.AddQuery(guidAP, EntityType.AccessPoint, ValidFlags.Guid | ValidFlags.Name | ValidFlags.ParentGuid | ValidFlags.Type | ValidFlags.Children | ValidFlags.IsValid);
                }

                Proxy.EntityManager.EntityQuery(lGuids);


                foreach (var guidAP in children)
                {
                    var theAccessPoint = Proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOAccessPoint>(guidAP);

                    AccessPointItem accessPointItem = null;
                    // Only doors with a credential or exit side, and elevators, are added; every
                    // other type or side is left out.
                    if (theAccessPoint != null && (theAccessPoint.AccessPointType == AccessPointType.Elevator || theAccessPoint.AccessPointType == AccessPointType.Door))
                    {
                        if (theAccessPoint.AccessPointType == AccessPointType.Elevator)
                        {
                            accessPointItem = new AccessPointItem(guidAP, theAccessPoint.LogicalOrder);
                        }
                        else if (theAccessPoint.AccessPointType == AccessPointType.Door)
                        {
                            if (theAccessPoint.AccessPointSide == AccessPointSide.Credential)
                            {
                                accessPointItem = new AccessPointItem(guidAP, 0);
                            }
                            else if (theAccessPoint.AccessPointSide == AccessPointSide.Exit)
                            {
                                accessPointItem = new AccessPointItem(guidAP, 1);
                            }
                        }
                    }

                    if (accessPointItem != null)
                    {
                        m_colAccessPoints.Add(accessPointItem);
                        m_dicAccessPoints.Add(guidAP, accessPointItem);
                    }
                }

                // The previously saved access point is kept if it belongs to this group; otherwise
                // the first item added is chosen, which is not necessarily the first item in
                // sorted order.
                if (m_dicAccessPoints.ContainsKey(guidSavedAccessPoint))
                {
                    m_comboDoorSide.SelectedItem = m_dicAccessPoints[guidSavedAccessPoint];
                    IsStateValid = true;
                    return;
                }

                if (m_colAccessPoints.Count > 0)
                {
                    m_comboDoorSide.SelectedItem = m_colAccessPoints[0];
                    IsStateValid = true;
                    return;
                }

                IsStateValid = false;

                return;
            }

            // When the group cannot be loaded, the combobox contents and the valid state are left
            // as they were.
            Summary = string.Empty;
            ShortSummary = TLanguage.GetString(5712);
        }

        /// <summary>
        /// Method called to refresh the True/False value for the IsEmpty property.
        /// </summary>
        protected override void RefreshIsEmpty()
        {
            // The filter counts as empty only when Value is null, which happens only after a reset
            // or when the selection is cleared.
            IsEmpty = Value == null;
        }

        /// <summary>
        /// Called when entity browser selection has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEntityBrowserSelectionChanged(object sender, EventArgs e)
        {
            var guid = m_entityBrowser.SelectedEntity;

            if (guid != Guid.Empty)
            {
                PopulateDoorSideFloorCombo(guid);
                // The selected combobox item decides validity, and the value object is assigned
                // again so that the change is propagated.
                IsStateValid = m_comboDoorSide.SelectedItem != null;

                m_objValue.AccessPointGroup = guid;
                Value = m_objValue;
            }
            else
            {
                AccessPointGroup = Guid.Empty;

                m_colAccessPoints.Clear();
                m_dicAccessPoints.Clear();

                Summary = string.Empty;
                m_comboDoorSide.IsEnabled = false;

                Value = null;
                IsStateValid = false;
            }
        }

        /// <summary>
        /// Called when the combobox selection has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnComboDoorSideSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Guid selectedGuid = Guid.Empty;
            var accessPointItem = m_comboDoorSide.SelectedItem as AccessPointItem;
            if (accessPointItem != null)
            {
                selectedGuid = accessPointItem.Guid;
            }

            // With no item selected, the access point is stored as Guid.Empty.
            m_objValue.AccessPoint = selectedGuid;
            Value = m_objValue;
        }

        /// <summary>
        /// Called when the date time value has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDateTimePickerValueChanged(object sender, EventArgs e)
        {
            m_objValue.Timestamp = m_dtTimestamp.Value;
            Value = m_objValue;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The handlers are detached before the controls are disposed and set to null, so a
            // second Dispose call does nothing.
            if (m_dtTimestamp != null)
            {
                m_dtTimestamp.ValueChanged -= OnDateTimePickerValueChanged;
                m_dtTimestamp.Dispose();

                m_dtTimestamp = null;
            }

            if (m_entityBrowser != null)
            {
                m_entityBrowser.SelectionChanged -= OnEntityBrowserSelectionChanged;
                m_entityBrowser.Dispose();

                m_entityBrowser = null;
            }
        }

        #region AccessPointItem

        /// <summary>
        /// AccessPointItem private class only used internally to populate the combobox base and floor and
        /// use custom comparer capability
        /// </summary>
        private sealed class AccessPointItem : IComparable<AccessPointItem>
        {
            private readonly Guid m_guidAP;
            private readonly int m_nOrder;

            /// <summary>
            /// Guid of the access point
            /// </summary>
            public Guid Guid
            {
                get { return m_guidAP; }
            }

            /// <summary>
            /// Order for the floor
            /// </summary>
            public int Order
            {
                get { return m_nOrder; }
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="guidAP"></param>
            public AccessPointItem(Guid guidAP) :
                this(guidAP, -1)
            { }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="guidAP"></param>
            /// <param name="nOrder"></param>
            public AccessPointItem(Guid guidAP, int nOrder)
            {
                m_guidAP = guidAP;
                m_nOrder = nOrder;
            }

            /// <summary>
            /// Custom item comparer
            /// </summary>
            /// <param name="other"></param>
            /// <returns></returns>
            public int CompareTo(AccessPointItem other)
            {
                // The comparison is by Order only, so two floors with the same logical order
                // compare equal. Other must not be null.
                return (m_nOrder.CompareTo(other.m_nOrder));
            }
        }

        #endregion
    }
}
