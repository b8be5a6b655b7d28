/*
 * A WPF tile viewer for an analog monitor that shows the camera, sequence or alarm instance the
 * monitor is linked to, and lets the user link a new one by drag and drop or unlink it with a
 * button. Connect and Disconnect requests go to an IAnalogMonitorController. When the controller
 * raises Updated, the viewer looks up the linked entities through the proxy's entity manager and
 * copies them into dependency properties that the XAML binds to. Tile data of type
 * IAnalogMonitorContent is handed to the controller whenever it changes. Each update writes the
 * connected guid back into that data, so a reloaded tile can reconnect when the
 * ReconnectAnalogMonitor setting is on.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.DataModel.BusinessObjects.Synergis;
using Lantedor.Epsilon.ModuleVideo.Video;
using Lantedor.Framework.LogServer.Common.Publisher;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.ExceptionHandling;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Helpers;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Controllers;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Notifications;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.Video;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Tiles;
using Lantedor.Synergis.Tiles.BusinessObjects;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Tiles.Plugins;
using Lantedor.Synergis.Windows.Commands;
using Lantedor.Synergis.Windows.Commands.Video;
using Lantedor.Synergis.Windows.Events;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Dialogs;
using Lantedor.Platform.Windows.UserControls;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    /// <summary>
    /// Interaction logic for AnalogMonitorViewer.xaml
    /// </summary>
    public partial class AnalogMonitorViewer : TilePluginBase, ITileViewerView
    {
        #region Member Variables
        /// <summary>
        /// Defaults to null and is set only by UpdateViewer, so it reflects the controller's state
        /// as of the last Updated event.
        /// </summary>
        public static readonly DependencyProperty ConnectedEntityProperty = DependencyProperty.Register("ConnectedEntity", typeof (EntityItem), typeof (AnalogMonitorViewer), new PropertyMetadata(null));
        /// <summary>
        /// Starts false, and UpdateViewer then sets it true in every case except when the connected
        /// entity is an alarm instance.
        /// </summary>
        public static readonly DependencyProperty CanDisconnectProperty = DependencyProperty.Register("CanDisconnect", typeof(bool), typeof(AnalogMonitorViewer), new PropertyMetadata(false));
        public static readonly DependencyProperty CurrentCameraProperty = DependencyProperty.Register("CurrentCamera", typeof (EntityItem), typeof (AnalogMonitorViewer), new PropertyMetadata(null));
        /// <summary>
        /// Registered without metadata, so it is null until the first UpdateViewer call, which sets
        /// it to the entity name or to string.Empty.
        /// </summary>
        public static readonly DependencyProperty DisplayedTextProperty = DependencyProperty.Register("DisplayedText", typeof (string), typeof(AnalogMonitorViewer));
        /// <summary>
        /// True while a drag over the tile carries an entity that CanConnect accepts; the
        /// drag-leave and drop handlers clear it.
        /// </summary>
        public static readonly DependencyProperty IsDraggingSupportedEntityProperty = DependencyProperty.Register("IsDraggingSupportedEntity", typeof (bool), typeof(AnalogMonitorViewer), new PropertyMetadata(false));

        /// <summary>
        /// Created with the viewer, subscribed in the constructor, and unsubscribed and disposed in
        /// Dispose.
        /// </summary>
        private readonly IAnalogMonitorController m_controller = new AnalogMonitorController();
        #endregion

        #region Events
        #endregion

        #region Properties

        public EntityItem ConnectedEntity
        {
            get
            {
                return (EntityItem)GetValue(ConnectedEntityProperty);
            }
            set
            {
                SetValue(ConnectedEntityProperty, value);
            }
        }

        public bool CanDisconnect
        {
            get
            {
                return (bool)GetValue(CanDisconnectProperty);
            }
            set
            {
                SetValue(CanDisconnectProperty, value);
            }
        }

        /// <summary>
        /// This viewer supplies no content info viewer.
        /// </summary>
        public IContentInfoViewer ContentInfoViewer
        {
            get { return null; }
        }

        /// <summary>
        /// This viewer adds no context menu items.
        /// </summary>
        public IList<Control> ContextMenuItems
        {
            get { return null; }
        }

        public string DisplayedText
        {
            get { return (string)GetValue(DisplayedTextProperty); }
            set { SetValue(DisplayedTextProperty, value); }
        }

        public bool IsDraggingSupportedEntity
        {
            get { return (bool)GetValue(IsDraggingSupportedEntityProperty); }
            set { SetValue(IsDraggingSupportedEntityProperty, value); }
        }

        public EntityItem CurrentCamera
        {
            get
            {
                return (EntityItem)GetValue(CurrentCameraProperty);
            }
            set
            {
                SetValue(CurrentCameraProperty, value);
            }
        }

        public TileViewPlacement Placement
        {
            get { return TileViewPlacement.Viewer; }
        }

        /// <summary>
        /// Static, so it is read once in the static constructor and shared by every instance.
        /// </summary>
        public static bool ReconnectAnalogMonitor { get; private set; }

        Visibility ITileViewerView.Visibility
        {
            get { return Visibility; }
            set { Visibility = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The flag defaults to true and takes the configured Tiles value only when the current
        /// configuration is a UiApplicationConfigurationBase.
        /// </summary>
        static AnalogMonitorViewer()
        {
            ReconnectAnalogMonitor = true;
            UiApplicationConfigurationBase config = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (config != null)
            {
                ReconnectAnalogMonitor = config.Tiles.ReconnectAnalogMonitor;
            }
        }
        public AnalogMonitorViewer()
        {
            InitializeComponent();

            SubscribeController();
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Unsubscribing first means the controller can no longer call UpdateViewer on this viewer
        /// while it is being disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            UnsubscribeController();
            m_controller.Dispose();
        }
        #endregion

        #region Methods

        #region Event Handler

        /// <summary>
        /// The visible state is not changed here; it refreshes when the controller raises Updated.
        /// </summary>
        private void OnButtonDisconnect(object sender,RoutedEventArgs e)
        {
            m_controller.Disconnect();
        }

        private void OnControllerUpdated(object sender, EventArgs e)
        {
            UpdateViewer();
        }

        /// <summary>
        /// Takes the guid from the group itself when it is an IEntityContentGroup, otherwise from
        /// its Current item when that is an IEntityContent; a null group or any other content
        /// yields Guid.Empty.
        /// </summary>
        private Guid ExtractEntityGuid(ITileContentGroup contentGroup)
        {
            Guid entityGuid = Guid.Empty;

            IContent content = contentGroup as IEntityContentGroup;
            if (content == null && contentGroup != null)
            {
                content = contentGroup.Current as IEntityContent;
            }
            if (content != null)
            {
                if (contentGroup is IEntityContentGroup)
                {
                    entityGuid = ((IEntityContentGroup)contentGroup).EntityGuid;
                }
                else if (contentGroup.Current is IEntityContent)
                {
                    entityGuid = ((IEntityContent)contentGroup.Current).EntityGuid;
                }
            }

            return entityGuid;
        }

        /// <summary>
        /// Effects start as None, so a drop is refused unless the dragged entity resolves and
        /// passes CanConnect. The event is always marked handled so no parent element overrides
        /// that choice.
        /// </summary>
        private void OnMonitorDragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            ITileContentGroup contentGroup = DragDropHelper.ExtractContent(Workspace,e.Data);
            Guid entityGuid = ExtractEntityGuid(contentGroup);

            if (entityGuid != Guid.Empty)
            {
                if (CanConnect(entityGuid))
                {
                    e.Effects = DragDropEffects.Move | DragDropEffects.Link;
                    IsDraggingSupportedEntity = true;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Runs the drag-enter test again on every move, so the effect always matches the entity
        /// being dragged.
        /// </summary>
        private void OnMonitorDragOver(object sender,DragEventArgs e)
        {
            OnMonitorDragEnter(this, e);
        }

        private void OnMonitorDragLeave(object sender,DragEventArgs e)
        {
            IsDraggingSupportedEntity = false;
        }

        /// <summary>
        /// Connects only entities that CanConnect accepts. The highlight flag is cleared even when
        /// nothing is connected.
        /// </summary>
        private void OnMonitorDrop(object sender,DragEventArgs e)
        {
            ITileContentGroup contentGroup = DragDropHelper.ExtractContent(Workspace,e.Data);
            Guid entityGuid = ExtractEntityGuid(contentGroup);

            if (entityGuid != Guid.Empty)
            {
                if (CanConnect(entityGuid))
                {
                    m_controller.Connect(entityGuid);
                    e.Handled = true;
                }
            }

            IsDraggingSupportedEntity = false;
        }

        /// <summary>
        /// Passes the workspace to the controller as well, so both share the same workspace.
        /// </summary>
        public override void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);
            m_controller.Initialize(workspace);
        }
        #endregion

        #region Controller
        private void SubscribeController()
        {
            if (m_controller != null)
            {
                m_controller.Updated += OnControllerUpdated;
            }
        }
        private void UnsubscribeController()
        {
            if (m_controller != null)
            {
                m_controller.Updated -= OnControllerUpdated;
            }
        }
        #endregion


        /// <summary>
        /// Reads the guid stored in the tile data, hands that data to the controller (null when
        /// Data is another type), then reconnects if needed. For example, if the data holds camera
        /// guid G while the controller holds Guid.Empty, Connect(G) is called; if the controller
        /// already holds G, nothing is called.
        /// </summary>
        protected override void OnDataChanged()
        {
            base.OnDataChanged();

            Guid entityGuid = Guid.Empty;

            IAnalogMonitorContent analogMonitor = Data as IAnalogMonitorContent;
            if (analogMonitor != null)
            {
                entityGuid = analogMonitor.ConnectedEntity;
            }
            // Assigned before Connect so that the connection applies to the new content.
            m_controller.AnalogMonitorContent = Data as IAnalogMonitorContent;

            if (ReconnectAnalogMonitor && entityGuid != Guid.Empty)
            {
                if (CanConnect(entityGuid) && entityGuid != m_controller.ConnectedEntity)
                {
                    m_controller.Connect(entityGuid);
                }
            }
        }

        /// <summary>
        /// Builds every value in locals first, then sets the four properties together. If the
        /// connected guid does not resolve, the text is empty, both items are null and
        /// CanDisconnect is true.
        /// </summary>
        private void UpdateViewer()
        {
            string displayedText = string.Empty;
            EntityItem connectedEntity = null;
            EntityItem currentCamera = null;
            bool canDisconnect = true;

            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(m_controller.ConnectedEntity);
            if (entity != null)
            {
                displayedText = entity.Name;
                connectedEntity = new EntityItem(Proxy, entity.EntityGuid, ImageSize.Large);
                // An alarm instance cannot be disconnected by the user, and its number is appended
                // to the name: with name "Lobby" and ConnectedAlarmInstance 42 the text becomes
                // "Lobby (#42)".
                if (entity.Type == EntityType.AlarmInstance)
                {
                    canDisconnect = false;
                    displayedText += string.Format(" (#{0})", m_controller.ConnectedAlarmInstance);
                }
            }

            // The current camera is resolved separately from the connected entity and shown with a
            // small image, while the connected entity uses a large one.
            IBOEntity currentEntity = Proxy.EntityManager.GetEntity<IBOEntity>(m_controller.CurrentCamera);
            if (currentEntity != null)
            {
                currentCamera = new EntityItem(Proxy, currentEntity.EntityGuid, ImageSize.Small);
            }

            DisplayedText = displayedText;
            ConnectedEntity = connectedEntity;
            CurrentCamera = currentCamera;
            CanDisconnect = canDisconnect;

            // Writing the guid back into the tile data is what lets OnDataChanged restore the link
            // later.
            if (Data is IAnalogMonitorContent)
            {
                ((IAnalogMonitorContent)Data).ConnectedEntity = m_controller.ConnectedEntity;
            }

        }

        /// <summary>
        /// Uses the ConnectedEntity property, which holds the entity from the last update, to block
        /// any change while an alarm instance is linked. Otherwise only entities that resolve to an
        /// IBOCamera or IBOSequence are accepted; an unknown guid returns false.
        /// </summary>
        private bool CanConnect(Guid entityGuid)
        {
            bool canConnect = false;
            if (ConnectedEntity != null && ConnectedEntity.Type == EntityType.AlarmInstance)
            {
                // Not allowed to change the camera reference of an alarm monitor.
                return false;
            }

            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
            if (entity is IBOCamera || entity is IBOSequence)
            {
                canConnect = true;
            }

            return canConnect;
        }
        #endregion
    }
}
