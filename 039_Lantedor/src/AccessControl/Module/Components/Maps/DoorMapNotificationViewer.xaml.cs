using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.AccessControl.Resources.Images;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Monitoring.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Workspace;
using UserControl = System.Windows.Controls.UserControl;

namespace Lantedor.AccessControl.Module.Components.Maps
{
    /// <summary>
    /// Interaction logic for DoorMapNotificationViewer.xaml
    /// </summary>
    public partial class DoorMapNotificationViewer : UserControl, IMapNotificationView
    {
        #region Fields and properties

        /// <summary>
        /// Null until Update finds a cardholder, so the image is blank before the first event
        /// arrives.
        /// </summary>
        public static readonly DependencyProperty CardholderImageProperty =
            DependencyProperty.Register("CardholderImage", typeof(ImageSource), typeof(DoorMapNotificationViewer), new PropertyMetadata(null));

        public static readonly DependencyProperty CardholderNameProperty =
            DependencyProperty.Register("CardholderName", typeof(string), typeof(DoorMapNotificationViewer), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(DoorMapNotificationViewer), new PropertyMetadata(string.Empty));

        /// <summary>
        /// The default is evaluated once, when the type is registered, so an unset EventTime shows
        /// the time the class was first loaded, not the time the viewer was created.
        /// </summary>
        public static readonly DependencyProperty EventTimeProperty =
            DependencyProperty.Register("EventTime", typeof(DateTime), typeof(DoorMapNotificationViewer), new PropertyMetadata(DateTime.Now));

        /// <summary>
        /// Fallback border and event text colour when an event carries no parsable colour.
        /// </summary>
        public static readonly DependencyProperty EventColorProperty =
            DependencyProperty.Register("EventColor", typeof(Brush), typeof(DoorMapNotificationViewer), new PropertyMetadata(Brushes.DodgerBlue));

        public static readonly DependencyProperty EventFieldsProperty =
            DependencyProperty.Register("EventFields", typeof(FieldsCollection), typeof(DoorMapNotificationViewer), new PropertyMetadata(null));

        /// <summary>
        /// Holds the tile content built by Update; OnMouseDown passes it to DisplayTile, so it
        /// stays null if no tile builder service was found.
        /// </summary>
        public static readonly DependencyProperty ContentGroupProperty =
            DependencyProperty.Register("ContentGroup", typeof(ITileContentGroup), typeof(DoorMapNotificationViewer));

        /// <summary>
        /// Shows or hides the description panel on mouse movement; it is built in the constructor
        /// because m_descriptionPanel only exists after InitializeComponent.
        /// </summary>
        private readonly NotificationControlAnimater m_controlAnimater;

        /// <summary>
        /// Null when Initialize receives a workspace of another IWorkspace type, and every later
        /// use dereferences it without a check.
        /// </summary>
        private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;

        private IMapObjectView m_view;

        private IMapHost m_host;

        /// <summary>
        /// Gets if notification is auto hide or not.
        /// </summary>
        public bool AutoHide => true;

        /// <summary>
        /// Gets or sets the Cardholder's image.
        /// </summary>        
        public ImageSource CardholderImage
        {
            get => (ImageSource)GetValue(CardholderImageProperty);
            set => SetValue(CardholderImageProperty, value);
        }

        /// <summary>
        /// Gets or sets the Cardholder's name.
        /// </summary>        
        public string CardholderName
        {
            get => (string)GetValue(CardholderNameProperty);
            set => SetValue(CardholderNameProperty, value);
        }

        /// <summary>
        /// Gets or sets the content group to be displayed within the tiles.
        /// </summary>
        public ITileContentGroup ContentGroup
        {
            get => (ITileContentGroup)GetValue(ContentGroupProperty);
            set => SetValue(ContentGroupProperty, value);
        }

        /// <summary>
        /// Gets or sets the event name
        /// </summary>        
        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        /// <summary>
        /// Gets or sets the time of the event
        /// </summary>        
        public DateTime EventTime
        {
            get => (DateTime)GetValue(EventTimeProperty);
            set => SetValue(EventTimeProperty, value);
        }

        /// <summary>
        /// Gets or sets the color of the event
        /// </summary>        
        public Brush EventColor
        {
            get => (Brush)GetValue(EventColorProperty);
            set => SetValue(EventColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the event fields of the map event
        /// </summary>        
        public FieldsCollection EventFields
        {
            get => (FieldsCollection)GetValue(EventFieldsProperty);
            set => SetValue(EventFieldsProperty, value);
        }

        /// <summary>
        /// Visibility
        /// </summary>
        Visibility IMapNotificationView.Visibility
        {
            get => Visibility;
            set => Visibility = value;
        }

        /// <summary>
        /// Gets if the notification is an alarm or not.
        /// </summary>
        public bool IsAlarmNotification => false;

        #endregion

        #region Constructor

        /// <summary>
        /// Ctor
        /// </summary>
        public DoorMapNotificationViewer()
        {
            // Must run first, since the animater and FindResource below rely on elements and
            // resources created from the XAML.
            InitializeComponent();
            m_controlAnimater = new NotificationControlAnimater(m_descriptionPanel);
        }
        #endregion

        #region Methods and UI events

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Starts the timer so the description panel can hide again after the pointer leaves.
            m_controlAnimater.StartTimer();
            Cursor = Cursors.Arrow;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            m_controlAnimater.DisplayControl();
            Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Display the notification tile when clicking on the notification.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click before Initialize has supplied a view and host does nothing.
            if (m_view == null || m_host == null)
            {
                return;
            }

            // Selecting the item before opening its tile makes the tile belong to the clicked map
            // object.
            m_host.SelectItem(m_view);
            m_host.DisplayTile(m_view, ContentGroup, false);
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
            // The cast can yield null, and the services lookup below then throws.
            m_workspace = workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
            m_view = view;
            m_host = mapHost;

            var uService = m_workspace.Services.Get<ITimeZoneService>();
            // The converter is a shared resource from the XAML and needs the time zone service
            // before EventTime can be shown in local time.
            var converter = FindResource("UtcTimeToLocalStringConverter") as Lantedor.Synergis.Windows.Data.Converters.UtcTimeToLocalStringConverter;
            converter?.Initialize(uService);
        }

        /// <summary>
        /// Update the displayed content.
        /// </summary>
        /// <param name="content">The fields collection representing the event to display.</param>
        /// <param name="view">The associated map object view component.</param>
        public void Update(FieldsCollection content, IMapObjectView view)
        {
            // The view is replaced on each update, so a later click opens the tile of the most
            // recent object.
            m_view = view;

            var service = m_workspace.Services.Get<ITileContentBuilderService>();

            // Without the tile builder service ContentGroup keeps its previous value.
            if (service is not null)
            {
                ContentGroup = service.Build(content);
            }

            if (content is not null)
            {
                // A missing CardholderGuid gives the default Guid, which normally finds no
                // cardholder and falls through to the generic cardholder image.
                var entityGuid = content.GetValueOrDefault<Guid>("CardholderGuid");
                var cardholder = m_workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(entityGuid);

                if (cardholder is not null)
                {
                    var imageSource = cardholder.GetPicture();

                    CardholderImage = imageSource ?? ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.LargeImage.Cardholder);
                }
                else
                {
                    CardholderImage = ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.LargeImage.Cardholder);
                }

                // Shows the event's source entity name, not the cardholder's own name.
                CardholderName = content.GetValueOrDefault<string>("SourceEntityName");
                EventTime = content.GetValueOrDefault<DateTime>("EventTimestamp");
                EventFields = content;
                EventName = content.GetValueOrDefault<string>("EventName");

                var converter = new BrushConverter();
                // ConvertFromString accepts the usual colour strings such as "#80FF0000" or "Red";
                // a null or unparsable string throws and leaves colorConverted null, so the colour
                // falls back to DodgerBlue below.
                object colorConverted = null;
                try
                {
                    colorConverted = converter.ConvertFromString(content.GetValueOrDefault<string>("EventColor"));
                }
                catch (Exception)
                {
                }

                if (colorConverted is SolidColorBrush solidColorBrush)
                {
                    var color = solidColorBrush.Color;
                    // The event colour may carry transparency; for example "#40FF0000" becomes
                    // "#FFFF0000" so the border and text stay fully visible.
                    color.A = 255; // Set opacity to 100%
                    Brush opacBrush = new SolidColorBrush(color);

                    EventColor = opacBrush ?? Brushes.DodgerBlue;
                }
                else
                {
                    // Reached only for non-solid brushes or a null result; a null result falls
                    // back to DodgerBlue.
                    EventColor = (Brush)(colorConverted ?? Brushes.DodgerBlue);
                }
            }
        }

        /// <summary>
        /// Update the items
        /// </summary>
        /// <param name="id">Id of the entity</param>
        public void Update(Guid id) { }

        /// <summary>
        /// Clean ups
        /// </summary>
        public void Cleanup() { }
        #endregion
    }
}
