using Lantedor.AccessControl.Module.Properties;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Utils;
using Lantedor.Workspace;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UserControl = System.Windows.Controls.UserControl;

namespace Lantedor.AccessControl.Module.Components.Maps
{
    /// <summary>
    /// Interaction logic for PeopleCountMapNotificationViewer.xaml
    /// </summary>
    public partial class PeopleCountMapNotificationViewer : UserControl, Platform.Interfaces.Maps.IMapNotificationView
    {
        #region Fields and properties

        public static readonly DependencyProperty PeopleCountProperty =
            DependencyProperty.Register("PeopleCount", typeof(int), typeof(PeopleCountMapNotificationViewer), new PropertyMetadata(0));

        public static readonly DependencyProperty CardholdersProperty =
            DependencyProperty.Register("Cardholders", typeof(System.Collections.ObjectModel.ObservableCollection<CardholderView>), typeof(PeopleCountMapNotificationViewer), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowNamesProperty =
            DependencyProperty.Register("ShowNames", typeof(bool), typeof(PeopleCountMapNotificationViewer), new PropertyMetadata(false));

        private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;

        private Guid m_areaId;

        /// <summary>
        /// Gets if notification is auto hide or not.
        /// </summary>
        public bool AutoHide => true;

        /// <summary>
        /// Gets or sets the queried cardholders.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<CardholderView> Cardholders
        {
            get => (System.Collections.ObjectModel.ObservableCollection<CardholderView>)GetValue(CardholdersProperty);
            set => SetValue(CardholdersProperty, value);
        }

        /// <summary>
        /// Gets if the notification is an alarm or not.
        /// </summary>
        public bool IsAlarmNotification => false;

        /// <summary>
        /// Gets or sets the people count.
        /// </summary>
        public int PeopleCount
        {
            get => (int)GetValue(PeopleCountProperty);
            set => SetValue(PeopleCountProperty, value);
        }

        /// <summary>
        /// Gets or sets if the names should be displayed instead of the picture.
        /// </summary>
        public bool ShowNames
        {
            get => (bool)GetValue(ShowNamesProperty);
            set => SetValue(ShowNamesProperty, value);
        }

        /// <summary>
        /// Visibility
        /// </summary>
        Visibility Platform.Interfaces.Maps.IMapNotificationView.Visibility
        {
            get => Visibility;
            set => Visibility = value;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Ctor
        /// </summary>
        public PeopleCountMapNotificationViewer()
        {
            InitializeComponent();
            // Update(Guid) clears this collection, so it must not be null before the first update.
            Cardholders = new System.Collections.ObjectModel.ObservableCollection<CardholderView>();
        }

        #endregion

        #region IMapNotificationView methods

        /// <summary>
        /// Initializes the component.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="view">The map object view that contains the minimap view.</param>
        /// <param name="mapHost">The map's host.</param>
        public void Initialize(IWorkspace workspace, IMapObjectView view, IMapHost mapHost)
        {
            m_workspace = workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
        }

        /// <summary>
        /// Update the displayed content.
        /// </summary>
        /// <param name="content">The fields collection representing the event to display.</param>
        /// <param name="view">The associated map object view component.</param>
        public void Update(Synergis.Common.Interfaces.Fields.FieldsCollection content, IMapObjectView view)
        {
        }

        /// <summary>
        /// Update the items
        /// </summary>
        /// <param name="id">Id of the entity</param>
        public void Update(Guid id)
        {
            // The old results are cleared right away so no stale names show while the background
            // query runs.
            PeopleCount = 0;
            Cardholders.Clear();
            ShowNames = false;

            // The area lookup, prefetch and picture loading may be slow, so they run on a pool
            // thread to keep the UI responsive.
            System.Threading.ThreadPool.QueueUserWorkItem(_ => GetPeopleCount(id));
        }

        /// <summary>
        /// Clean ups
        /// </summary>
        public void Cleanup()
        {
            // Cleanup can be called more than once; the null check makes later calls do nothing.
            if (m_settingsContextMenu is not null)
            {
                m_settingsContextMenu.Items.Clear();
                m_settingsContextMenu.IsOpen = false;
                m_settingsContextMenu = null;
            }
        }

        private void GetPeopleCount(Guid id)
        {
            var peopleCount = 0;
            var showNames = false;
            var cardholdersList = new System.Collections.Generic.List<CardholderView>();

            var areaId = GetAreaId(id);
            // Written from the pool thread and read by the menu click handler; an Empty value
            // turns that click into a no-op.
            m_areaId = areaId;

            var area = m_workspace.Proxy.EntityManager.GetEntity<IBOArea>(areaId);

            // An empty area, or one without access control, leaves a count of 0 and an empty list.
            if (area is not null && area.AccessControlSupport && area.PeopleCount.Any())
            {
                // With 10 or more people showNames is true, so names replace pictures; 9 people
                // still show pictures.
                peopleCount = area.PeopleCount.Count();

                // If there are a lot of people don't show the pictures
                showNames = peopleCount >= 10;

                // Prefetch all the cardholders so we can easily retrieve them later
                if (peopleCount > 0)
                {
                    // Batch-fetches all cardholders so the GetEntity calls in the loop below don't
                    // query one at a time.
                    PrefetchHelper.PrefetchEntitiesStandard(m_workspace.Proxy, area.PeopleCount.Select(record => record.Cardholder), EntityType.Cardholder);
                }

                // Retrieve the cardholders picture
                var imageCardholderGuids = new System.Collections.Generic.Dictionary<Guid, Guid>();

                var cardholders = new System.Collections.Generic.List<IBOCardholder>();
                foreach (var record in area.PeopleCount)
                {
                    // Records whose cardholder can't be loaded are skipped, so the list can hold
                    // fewer entries than PeopleCount.
                    var cardholder = m_workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(record.Cardholder);
                    if (cardholder is not null)
                    {
                        cardholders.Add(cardholder);
                    }
                }

                // Names are listed alphabetically, whatever order the records came in.
                var sortedCardholders = cardholders.OrderBy(c => c.Name).ToList();

                foreach (var cardholder in sortedCardholders)
                {
                    var textColor = Brushes.White;

                    // Lost access is shown in grey and denied access in red; every other status
                    // stays white.
                    if (cardholder.AccessStatus == AccessStatus.Lost)
                    {
                        textColor = Brushes.Gray;
                    }
                    else if (cardholder.AccessStatus == AccessStatus.Denied)
                    {
                        textColor = Brushes.Red;
                    }

                    cardholdersList.Add(new CardholderView(cardholder.EntityGuid, cardholder.Name) { TextColor = textColor });

                    // Nothing special needs to be done if the cardholder doesn't have a picture
                    if (cardholder.Picture != Guid.Empty)
                    {
                        // Dictionary.Add throws if the same cardholder appears in two records.
                        imageCardholderGuids.Add(cardholder.EntityGuid, cardholder.Picture);
                    }
                }

                // Prefetch all the pictures in a cache so that when we need the picture it is immediately available
                if (!showNames && imageCardholderGuids.Count > 0)
                {
                    foreach (var kv in imageCardholderGuids)
                    {
                        if (m_workspace.Proxy.FileCacheManager.GetCardholderPicture(kv.Key, kv.Value) is System.Drawing.Bitmap pictureBitmap)
                        {
                            var bitmapImage = Utilities.ConvertBitmapToBitmapImage(pictureBitmap);
                            // Freezing is required because the image is created on a pool thread
                            // and later used by the UI thread.
                            bitmapImage.Freeze();

                            var cardholderView = cardholdersList.FirstOrDefault(c => c.Id == kv.Key);
                            if (cardholderView is not null)
                            {
                                cardholderView.Image = bitmapImage;
                            }
                        }
                    }
                }
            }

            // Dependency properties may only be set on the UI thread, so the results are handed
            // back through the dispatcher.
            var action = new Action(() =>
            {
                PeopleCount = peopleCount;
                // A new collection is assigned instead of filling the old one, since
                // ObservableCollection can't be modified off the UI thread.
                Cardholders = new System.Collections.ObjectModel.ObservableCollection<CardholderView>(cardholdersList);
                Background = new SolidColorBrush(Color.FromArgb(0x80, 0x66, 0x66, 0x66));
                ShowNames = showNames;
            });

            Dispatcher.BeginInvoke(action);
        }

        private void OnSettingsClick(object sender, RoutedEventArgs e)
        {
            m_settingsContextMenu.PlacementTarget = m_buttonSettings;
            m_settingsContextMenu.IsOpen = !m_settingsContextMenu.IsOpen;
        }

        private void OnOpenPeopleCountClick(object sender, RoutedEventArgs e)
        {
            if (m_workspace is null || m_areaId == Guid.Empty)
            {
                return;
            }

            var pageService = m_workspace.Services.Get<IPageService>();

            if (pageService is not null)
            {
                // Opens the people counting task; the area is preselected only when the page has
                // the expected type.
                var page = pageService.CreateTask(new Guid("{DFDB75A8-015F-4c82-988E-2219A88C74B1}"));
                if (page is Lantedor.Epsilon.ModuleAccessControl.Pages.People.PeopleCountingPage)
                {
                    (page as Lantedor.Epsilon.ModuleAccessControl.Pages.People.PeopleCountingPage).SelectArea(m_areaId);
                }
            }
        }

        /// <summary>
        /// Resolves the id to an area: either the id itself is an area that is not a map, or it is
        /// the first area linked to it. Returns Guid.Empty when neither is found.
        /// </summary>
        private Guid GetAreaId(Guid id)
        {
            // If it is an area
            if (m_workspace.Proxy.EntityManager.GetEntity<IBOMap>(id) is null && m_workspace.Proxy.EntityManager.GetEntity<IBOArea>(id) is not null)
            {
                return id;
            }

            // Looks up areas linked to the id, for example a map object placed on an area.
            var query = new AccessPointGroupPageQuery(EntityType.Area)
            {
                Links = new System.Collections.Generic.List<Guid> { id }
            };

            var queryResult = m_workspace.Proxy.EntityManager.ExecuteEntityQuery(query);

            if (queryResult is not null)
            {
                // Only the first linked area is used when there are several.
                var firstMatch = queryResult.Results.FirstOrDefault();

                if (firstMatch != Guid.Empty)
                {
                    var area = m_workspace.Proxy.EntityManager.GetEntity<IBOArea>(firstMatch);
                    if (area is not null)
                    {
                        return firstMatch;
                    }
                }
            }

            return Guid.Empty;
        }
        #endregion
    }

    /// <summary>
    /// Cardholder item to be displayed.
    /// </summary>
    public class CardholderView
    {
        /// <summary>
        /// Cardholder's id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Cardholder's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Cardholder's image.
        /// </summary>
        public ImageSource Image { get; set; }

        /// <summary>
        /// Cardholder's name text color.
        /// </summary>
        public Brush TextColor { get; set; }

        /// <summary>
        /// Creates a new <see cref="CardholderView"/> object.
        /// </summary>
        /// <param name="id">The cardholder's id.</param>
        /// <param name="name">The name of the cardholder.</param>
        public CardholderView(Guid id, string name)
            : this(id, name, null)
        {
        }

        /// <summary>
        /// Creates a new <see cref="CardholderView"/> object.
        /// </summary>
        /// <param name="id">The cardholder's id.</param>
        /// <param name="name">The name of the cardholder.</param>
        /// <param name="image">The cardholder's picture.</param>
        public CardholderView(Guid id, string name, ImageSource image)
        {
            Id = id;
            Name = name;
            Image = image;
        }
    }
}
