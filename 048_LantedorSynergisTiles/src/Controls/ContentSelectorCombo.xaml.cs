namespace Lantedor.Synergis.Tiles.Controls
{
    using Epsilon;
    using Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Contents;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Routables.Events;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for ContentSelectorCombo.xaml
    /// </summary>
    public partial class ContentSelectorCombo : ComboBox, IDisposable
    {
        #region Private constants

        /// <summary>
        /// Shared single instance, never rebuilt. Selection tests compare by reference
        /// (IsAllSelected), and OnIsTileUnpackedChanged swaps its icon and title in place. It is
        /// never in m_mapItems, so SelectedContent is null while it is selected.
        /// </summary>
        private readonly ContentItem m_allItem = new ContentItem(ImageProvider.GetImageSource(Images.SmallImage.ManyServers), TLanguage.GetString(3903)); // Unpack all content
        /// <summary>
        /// Shared single instance whose icon and title OnIsContentCyclingChanged swaps in place.
        /// The Contains checks keep it in m_items at most once.
        /// </summary>
        private readonly ContentItem m_cyclingItem = new ContentItem(ImageProvider.GetImageSource(Images.SmallImage.AutomaticSwitch), TLanguage.GetString(5154));   // Content cycling
        #endregion

        #region Dependency properties

        /// <summary>
        /// Defaults to true. Any change rebuilds the whole item list, which also resets the
        /// selection to the group's current content.
        /// </summary>
        public static readonly DependencyProperty AllowUnpackProperty = DependencyProperty.Register("AllowUnpack", typeof(bool), typeof(ContentSelectorCombo), new PropertyMetadata(true, OnPropertyAllowUnpackChanged));
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(ITileContentGroup), typeof(ContentSelectorCombo), new PropertyMetadata(null, OnPropertyContentChanged));
        /// <summary>
        /// A change only moves the selection. A value that is null or not in the current group's
        /// map clears the selection.
        /// </summary>
        public static readonly DependencyProperty CurrentContentProperty = DependencyProperty.Register("CurrentContent", typeof(ITileContent), typeof(ContentSelectorCombo), new PropertyMetadata(null, OnPropertyCurrentContentChanged));
        public static readonly DependencyProperty IsContentCyclingProperty = DependencyProperty.Register("IsContentCycling", typeof(bool), typeof(ContentSelectorCombo), new PropertyMetadata(false, OnPropertyIsContentCyclingChanged));
        public static readonly DependencyProperty IsTileUnpackedProperty = DependencyProperty.Register("IsTileUnpacked", typeof(bool), typeof(ContentSelectorCombo), new PropertyMetadata(false, OnPropertyIsTileUnpackedChanged));
        public static readonly DependencyProperty IsMultipleContentProperty = DependencyProperty.Register("IsMultipleContent", typeof(bool), typeof(ContentSelectorCombo), new PropertyMetadata(false, OnPropertyIsMultipleContentChanged));
        #endregion

        #region Events

        /// <summary>
        /// Raised when the content changed.
        /// </summary>
        public event EventHandler<ContentChangedEventArgs> ContentChanged;
        #endregion

        #region Private fields

        /// <summary>
        /// Order after RefreshItems is the group contents in group order, then the All item, then
        /// the Cycling item. Re-adding the Cycling item in OnIsTileUnpackedChanged puts it last
        /// again.
        /// </summary>
        private readonly ObservableCollection<ContentItem> m_items = new ObservableCollection<ContentItem>();
        private readonly ICollectionView m_view;

        /// <summary>
        /// Maps each group content to its own item; the All and Cycling items never appear here.
        /// Dictionary.Add throws if the group lists the same content twice.
        /// </summary>
        private readonly Dictionary<ITileContent, ContentItem> m_mapItems = new Dictionary<ITileContent, ContentItem>();

        // Need to track user action to ignore events
        private bool m_isUserAction = true;

        // Keep track of content cycling (avoid unnecessary refresh)
        private bool m_cyclingStarted;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ContentSelectorCombo()
        {
            InitializeComponent();

            // GetDefaultView returns the same view the combo uses for ItemsSource, so refreshing
            // m_view redraws what the drop-down shows.
            m_view = CollectionViewSource.GetDefaultView(m_items);
            ItemsSource = m_items;
        }
        #endregion

        #region Destructor

        /// <summary>
        /// Destructor.
        /// </summary>
        public void Dispose()
        {
            //Unsubscribe from proxy events
            if (Workspace != null && Workspace.Proxy != null)
            {
                // Only unsubscribes when Initialize has run; the item lists are left as they are.
                Workspace.Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Determines if the combo box has the "All" selection for tile content unpacking.
        /// </summary>
        public bool AllowUnpack
        {
            get { return (bool)GetValue(AllowUnpackProperty); }
            set { SetValue(AllowUnpackProperty, value); }
        }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        public ITileContentGroup Content
        {
            get { return (ITileContentGroup)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the current content.
        /// </summary>
        public ITileContent CurrentContent
        {
            get { return (ITileContent)GetValue(CurrentContentProperty); }
            set { SetValue(CurrentContentProperty, value); }
        }

        /// <summary>
        /// Determines if the "All" item is selected.
        /// </summary>
        public bool IsAllSelected
        {
            get { return this.SelectedItem == m_allItem; }
        }

        /// <summary>
        /// Determines if the cyclic content is selected.
        /// </summary>
        public bool IsContentCycling
        {
            get { return (bool)GetValue(IsContentCyclingProperty); }
            set { SetValue(IsContentCyclingProperty, value); }
        }

        /// <summary>
        /// Determines if the "Cycling" item is selected.
        /// </summary>
        public bool IsCyclingSelected
        {
            get { return this.SelectedItem == m_cyclingItem; }
        }

        /// <summary>
        /// Determines if the tile is unpacked.
        /// </summary>
        public bool IsTileUnpacked
        {
            get { return (bool)GetValue(IsTileUnpackedProperty); }
            set { SetValue(IsTileUnpackedProperty, value); }
        }

        /// <summary>
        /// Determines if the content has multiple sub-contents.
        /// </summary>
        public bool IsMultipleContent
        {
            get { return (bool)GetValue(IsMultipleContentProperty); }
            set { SetValue(IsMultipleContentProperty, value); }
        }

        /// <summary>
        /// Gets the currently selected content.
        /// </summary>
        public ITileContent SelectedContent
        {
            get
            {
                // Null when nothing is selected or when the All or Cycling item is selected,
                // because those items carry no content.
                ContentItem item = this.SelectedItem as ContentItem;
                return item != null ? item.Content : null;
            }
        }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        public IWorkspace Workspace { get; private set; }
        #endregion

        #region Event handling

        /// <summary>
        /// Called when the AllowUnpack property changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyAllowUnpackChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentSelectorCombo target = d as ContentSelectorCombo;
            if (target != null)
            {
                target.OnAllowUnpackChanged();
            }
        }

        /// <summary>
        /// Called when the Content property changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentSelectorCombo target = d as ContentSelectorCombo;
            if (target != null)
            {
                target.OnContentChanged();
            }
        }

        /// <summary>
        /// Called when the CurrentContent property changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyCurrentContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentSelectorCombo target = d as ContentSelectorCombo;
            if (target != null)
            {
                target.OnCurrentContentChanged();
            }
        }

        /// <summary>
        /// Called when the IsContentCycling property changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyIsContentCyclingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentSelectorCombo target = d as ContentSelectorCombo;
            if (target != null)
            {
                target.OnIsContentCyclingChanged();
            }
        }

        /// <summary>
        /// Called when the IsTileUnpacked property changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyIsTileUnpackedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentSelectorCombo target = d as ContentSelectorCombo;
            if (target != null)
            {
                target.OnIsTileUnpackedChanged();
            }
        }

        /// <summary>
        /// Called when the IsMultipleContent property changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyIsMultipleContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentSelectorCombo target = d as ContentSelectorCombo;
            if (target != null)
            {
                target.OnIsMultipleContentChanged();
            }
        }

        /// <summary>
        /// Called when AllowUnpack property changed.
        /// </summary>
        private void OnAllowUnpackChanged()
        {
            RefreshItems();
        }

        /// <summary>
        /// Called when the selection changed.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Call the base behavior.
            base.OnSelectionChanged(e);

            // If someone is listening to events, let it know.
            if (ContentChanged != null)
            {
                // Raised for every selection change, including programmatic ones. The flag is
                // false while SelectAll, SelectContent or RefreshItems set the selection, so
                // listeners can tell those apart.
                ContentChanged(this, new ContentChangedEventArgs(m_isUserAction));
            }

            // The event above fires first, so handlers still see IsCyclingSelected as true. The
            // selection is then moved back to CurrentContent's item, or cleared. That re-enters
            // this method and raises ContentChanged a second time with the flag false.
            if (this.SelectedItem == m_cyclingItem)
            {
                SelectContent(this.CurrentContent);
            }
        }
        
        /// <summary>
        /// Called when Content proeprty changed.
        /// </summary>
        private void OnContentChanged()
        {
            RefreshItems();
        }

        /// <summary>
        /// Called when CurrentContent property changed.
        /// </summary>
        private void OnCurrentContentChanged()
        {
            SelectContent(CurrentContent);
        }

        /// <summary>
        /// Called when IsContentCycling property changed.
        /// </summary>
        private void OnIsContentCyclingChanged()
        {
            // The previous state is kept so the view is refreshed only on an actual start or stop.
            // Icon and title are reassigned on every call.
            bool previous = m_cyclingStarted;
            m_cyclingStarted = IsContentCycling;

            // Change cycling item items accordingly
            if (m_cyclingStarted)
            {
                m_cyclingItem.Icon = ImageProvider.GetImageSource(Images.SmallImage.WaveformSine);
                m_cyclingItem.Title = TLanguage.GetString(5155); // Cycling
            }
            else
            {
                m_cyclingItem.Icon = ImageProvider.GetImageSource(Images.SmallImage.AutomaticSwitch);
                m_cyclingItem.Title = TLanguage.GetString(5154); // Content cycling
            }

            // Force refresh only when cycling status changed.
            if (m_cyclingStarted != previous)
            {
                m_view.Refresh();
            }
        }

        /// <summary>
        /// Called when IsTileUnpacked property changed.
        /// </summary>
        private void OnIsTileUnpackedChanged()
        {
            // Add or remove the cycling item (not available when unpacked)
            if (IsTileUnpacked)
            {
                // The Contains checks keep the Cycling item from being removed twice or added
                // twice.
                if (m_items.Contains(m_cyclingItem))
                {
                    m_items.Remove(m_cyclingItem);
                }

                m_allItem.Icon = ImageProvider.GetImageSource(Images.SmallImage.ManyConnectedDevices);
                m_allItem.Title = TLanguage.GetString(3902); // Unpacked
            }
            else
            {
                if (!m_items.Contains(m_cyclingItem))
                {
                    m_items.Add(m_cyclingItem);
                }

                m_allItem.Icon = ImageProvider.GetImageSource(Images.SmallImage.ManyServers);
                m_allItem.Title = TLanguage.GetString(3903); // Unpack all content
            }

            // Refreshes on every change, unlike the cycling handler, which refreshes only on a
            // transition.
            m_view.Refresh();
        }

        /// <summary>
        /// Called when IsMultipleContentChanged property changed.
        /// </summary>
        private void OnIsMultipleContentChanged()
        {
            RefreshItems();
        }

        /// <summary>
        /// Called when an entity is invalidated.
        /// </summary>
        /// <param name="sender">Event data.</param>
        /// <param name="e">Event data.</param>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Only proceed if map has content.
            if (m_mapItems.Count > 0)
            {
                // Find if there is any visual update in the update list.
                foreach (EventUpdateData update in e.Updates)
                {
                    if (update.IsFlagSet(ValidFlags.VisualUpdated))
                    {
                        // Only contents implementing IEntityContent can match. The icon is reread
                        // from the content, while the title keeps the value captured when the item
                        // was created.
                        foreach (ITileContent content in m_mapItems.Keys)
                        {
                            IEntityContent entityContent = content as IEntityContent;
                            if (entityContent != null && entityContent.EntityGuid == update.EntityGuid)
                            {
                                // Force recomputing the icon based on the new visual configuration
                                m_mapItems[content].Icon = content.ImageSource;
                            }
                        }

                        // Once, we find a visual update in update list, we update
                        // the image and stop.
                        return;
                    }
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initialize the control using the provided workspace.
        /// </summary>
        /// <param name="workspace"></param>
        public void Initialize(IWorkspace workspace)
        {
            // Initialize must run before a sequenceable group is assigned to Content, because
            // RefreshItems reads Workspace.Privileges for that case.
            if (workspace == null)
            {
                throw new ArgumentNullException();
            }

            Workspace = workspace;
            // Balanced by the removal in Dispose.
            Workspace.Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
        }

        /// <summary>
        /// Select all items in the combo box.
        /// </summary>
        public void SelectAll()
        {
            try
            {
                // try/finally restores the flag even if a selection handler throws, so later user
                // picks are still reported as user actions.
                m_isUserAction = false;
                this.SelectedItem = m_allItem;
            }
            finally
            {
                m_isUserAction = true;
            }
        }

        /// <summary>
        /// Rebuilds the combo box items based on the current content group.
        /// </summary>
        private void RefreshItems()
        {
            // Kill the previous items
            m_items.Clear();
            // Both collections are cleared together so the map never points to items that are no
            // longer shown.
            m_mapItems.Clear();

            // Get the current grou
            ITileContentGroup group = Content;

            // If there is some content.
            if (group != null)
            {
                try
                {
                    // Covers every item addition and the final selection, so none of them is
                    // reported as a user action.
                    m_isUserAction = false;

                    // If a group and sequenceable, check for privilege
                    if (group is ISequenceableContent)
                    {
                        // Only sequenceable groups depend on a privilege. With a null group,
                        // IsEnabled is left as it was.
                        this.IsEnabled = this.Workspace.Privileges.HasPrivilege(Privilege.StartStopSequence);
                    }
                    else
                    {
                        this.IsEnabled = true;
                    }

                    // Add the group content immediately
                    foreach (ITileContent content in group.Contents)
                    {
                        ContentItem item = new ContentItem(content);
                        m_items.Add(item);
                        m_mapItems.Add(content, item);
                    }

                    // Add unpack item
                    if (AllowUnpack && !(group is IRemoteSequenceableContent))
                    {
                        // The All item is left out when AllowUnpack is false or the group is
                        // IRemoteSequenceableContent.
                        m_items.Add(m_allItem);
                    }

                    // Add the cycling item only if it's not already unpacked and cycling isn't available when tile is unpacked
                    if (!IsTileUnpacked && !m_items.Contains(m_cyclingItem))
                    {
                        m_items.Add(m_cyclingItem);
                    }

                    // Select the right one
                    this.SelectContent(group.Current);
                }
                finally
                {
                    m_isUserAction = true;
                }
            }
        }

        /// <summary>
        /// Selects or unpacks the specific content.
        /// </summary>
        /// <param name="content">Content to select or unpack.</param>
        private void SelectContent(ITileContent content)
        {
            // Check if specified content is in the map.
            ContentItem newItem = null;
            // Null or unknown content leaves newItem null, which clears the selection.
            if (content != null && m_mapItems.ContainsKey(content))
            {
                newItem = m_mapItems[content];
            }

            try
            {
                m_isUserAction = false;
                this.SelectedItem = newItem;
            }
            finally
            {
                m_isUserAction = true;
            }
        }
        #endregion

        #region Nested types

        /// <summary>
        /// Describes a content item.
        /// </summary>
        internal sealed class ContentItem : DependencyObject
        {
            #region Public properties

            /// <summary>
            /// Null for the shared All and Cycling items.
            /// </summary>
            public ITileContent Content { get; private set; }

            public ImageSource Icon
            {
                get { return (ImageSource)GetValue(IconProperty); }
                internal set { SetValue(IconProperty, value); }
            }

            public string Title
            {
                get { return (string)GetValue(TitleProperty); }
                internal set { SetValue(TitleProperty, value); }
            }
            #endregion

            #region Dependency properties

            /// <summary>
            /// Icon and Title are dependency properties, so the item template bindings pick up the
            /// in-place changes made to the shared items.
            /// </summary>
            public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ContentSelectorCombo), new PropertyMetadata(null));
            public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ContentSelectorCombo), new PropertyMetadata(string.Empty));
            #endregion

            #region Constructor

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="icon"></param>
            /// <param name="title"></param>
            public ContentItem(ImageSource icon, string title)
            {
                Icon = icon;
                Title = title;
            }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="content"></param>
            public ContentItem(ITileContent content)
            {
                Content = content;
                // content must not be null. The image and title are read once here.
                Icon = content.ImageSource;
                Title = content.Title;
            }
            #endregion
        }
        #endregion
    }
}
