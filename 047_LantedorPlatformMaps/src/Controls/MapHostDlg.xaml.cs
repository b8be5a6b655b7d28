/*
 * Hosts a map in a dialog where the user picks one entity whose type is in an allowed set, or the
 * map itself. Initialize must run before anything else: it subscribes to workspace page changes
 * and to the map host's selection events, requests the highlighted entity and zooms to it. Every
 * exit ends in Close: picking an allowed entity, clicking the select-map hyperlink, pressing back,
 * or a change of the active workspace page. The result is left in SelectedEntity and
 * HasSelectedEntity. Dispose removes the event handlers and disposes the map host.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Configuration;
using Lantedor.Platform.Maps;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Workspace.Monitors;
using Lantedor.Platform.Maps.Plugins;

namespace Lantedor.Platform.Maps.Controls
{
    /// <summary>
    /// Interaction logic for MapHostDlg.xaml
    /// </summary>
    public partial class MapHostDlg
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public MapHostDlg()
        {
            // Loads the XAML markup only; the dialog is not usable until Initialize has been
            // called.
            InitializeComponent();
        }
        #endregion Constructor
        #region Members

        /// <summary>
        /// Checked on every map selection; a selected entity whose type is not in this collection
        /// is ignored and the dialog stays open.
        /// </summary>
        private IEntityTypeCollection m_selectableEntityTypes;

        private IWorkspace m_workspace;

        /// <summary>
        /// Id of the displayed map, returned as SelectedEntity when the user chooses the map itself
        /// through the hyperlink.
        /// </summary>
        private Guid m_mapId;

        #endregion Members
        #region Initializer public
        /// <summary>
        /// Initialize
        /// </summary>
        public void Initialize(IWorkspace workspace, Guid mapId, Guid highlighted, IEntityTypeCollection selectableEntityTypes, bool isBackVisible = false)
        {
            base.Initialize(workspace);
            m_workspace  = workspace;
            // Any change of the active page closes the dialog; Dispose removes this handler again.
            m_workspace.ActiveMonitor.ActivePageChanged += OnActivePageChanged;

            m_mapId = mapId;
            m_selectableEntityTypes = selectableEntityTypes;
            // The highlighted entity is the initial result, but Close resets it to Guid.Empty
            // unless HasSelectedEntity was set first.
            SelectedEntity = highlighted;
            CanGoBack = isBackVisible;

            m_mapHost.Initialize(m_workspace);
            m_mapHost.SelectionChanged += OnMapHostSelectionChanged;
            // The requested entity is passed with null fields; only its id is supplied here.
            m_mapHost.RequestedEntity = new KeyValuePair<Guid, FieldsCollection>(SelectedEntity, null);
            // Contains is called directly, so selectableEntityTypes must not be null; AllowMap is
            // true only when maps are themselves selectable.
            AllowMap = selectableEntityTypes.Contains(EntityType.Map);
            IBOEntity map = workspace.Proxy.EntityManager.GetEntity<IBOEntity>(mapId);
            // If the map entity cannot be found, MapName keeps its previous value, null by
            // default.
            if (map != null)
            {
                MapName = map.Name;
            }
            
            m_mapHost.MapId = m_mapId;
            m_mapHost.IsLocateMeMode = true;
            m_mapHost.ZoomOnEntity(SelectedEntity);
        }

        /// <summary>
        /// Called when selection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="GuidsEventArgs"/> instance containing the event data.</param>
        private void OnMapHostSelectionChanged(object sender, GuidsEventArgs eventArgs)
        {
            // Walks the selected ids in order and stops at the first one that resolves to an
            // EntityMapItem with an existing entity of an allowed type. For example, with cameras
            // allowed and a selection of [shape, camera], the shape is skipped and the camera
            // closes the dialog.
            List<Guid> selection = eventArgs.SelectedGuids;
            if (selection != null)
            {
                foreach (Guid selectedObjectId in selection)
                {
                    EntityMapItem entityMapItem = m_mapHost.GetView(selectedObjectId) as EntityMapItem;
                    if (entityMapItem != null)
                    {
                        IBOEntity entity = m_workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entityMapItem.EntityId);
                        if (entity != null)
                        {
                            if (m_selectableEntityTypes != null && m_selectableEntityTypes.Contains(entity.Type))
                            {
                                // The flag is set before Close so that Close keeps this id instead
                                // of resetting it to Guid.Empty.
                                HasSelectedEntity = true;
                                SelectedEntity = entityMapItem.EntityId;
                                Close();
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <inheritdoc />
        public override void Close()
        {
            // Without a pick, the result is cleared so callers do not receive the highlighted id
            // passed to Initialize.
            if (!HasSelectedEntity)
            {
                SelectedEntity = Guid.Empty;
            }

            if (m_mapHost != null)
            {
                // By this point SelectedEntity holds either the picked id or Guid.Empty; m_mapHost
                // is null after Dispose, so this step is skipped then.
                m_mapHost.ClearSelection();
                HasSelectedEntity = true;
            }
            base.Close();
            
        }

        /// <summary>
        /// Called when [active page changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ActivePageChangedEventArgs"/> instance containing the event data.</param>
        private void OnActivePageChanged(object sender, ActivePageChangedEventArgs e)
        {
            // Leaving the page cancels the dialog unless a pick was already made.
            Close();
        }

        #endregion Initializer public
        #region Dependency Properties

        /// <summary>
        /// Property AllowMap
        /// </summary>
        public static readonly DependencyProperty AllowMapProperty = DependencyProperty.Register("AllowMap", typeof(Boolean), typeof(MapHostDlg), new PropertyMetadata(false));

        /// <summary>
        /// Access to AllowMap Property
        /// </summary>
        public Boolean AllowMap
        {
            get
            {
                return (Boolean)GetValue(AllowMapProperty);
            }
            set
            {
                SetValue(AllowMapProperty, value);
            }
        }

        /// <summary>
        /// Property MapName
        /// </summary>
        public static readonly DependencyProperty MapNameProperty = DependencyProperty.Register("MapName", typeof(String),
            typeof(MapHostDlg), new PropertyMetadata(null));

        /// <summary>
        /// Access to MapName Property
        /// </summary>
        public String MapName
        {
            get
            {
                return (String)GetValue(MapNameProperty);
            }
            set
            {
                SetValue(MapNameProperty, value);
            }
        }

        /// <summary>
        /// Property CanGoBack
        /// </summary>
        public static readonly DependencyProperty CanGoBackProperty = DependencyProperty.Register("CanGoBack",
            typeof(Boolean), typeof(MapHostDlg), new PropertyMetadata(false));

        /// <summary>
        /// Access to CanGoBack Property
        /// </summary>
        public Boolean CanGoBack
        {
            get
            {
                return (Boolean)GetValue(CanGoBackProperty);
            }
            set
            {
                SetValue(CanGoBackProperty, value);
            }
        }

        /// <summary>
        /// Property HasSelectedEntity
        /// </summary>
        public Boolean HasSelectedEntity
        {
            get;
            set;
        }

        /// <summary>
        /// Property SelectedEntity
        /// </summary>
        public Guid SelectedEntity
        {
            get;
            private set;
        }

        #endregion Dependency Properties
        #region Event public
        /// <summary>
        /// Called when [hyperlink select map click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnHyperlinkSelectMapClick(object sender, RoutedEventArgs e)
        {       
            // Picks the map itself. The flag is set before Close so that the map id survives
            // Close.
            HasSelectedEntity = true;
            SelectedEntity = m_mapId;
            Close();
            e.Handled = true;
        }

        /// <summary>
        /// Called when [back button click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnBackButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
            // Runs after Close, so after going back HasSelectedEntity is false regardless of what
            // Close set.
            HasSelectedEntity = false;
            e.Handled = true;
        }

        #endregion Event public
        
        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_workspace != null)
                {
                    // Unhooked so the workspace monitor no longer calls Close on a disposed
                    // dialog.
                    m_workspace.ActiveMonitor.ActivePageChanged -= OnActivePageChanged;
                }

                if (m_mapHost != null)
                {
                    m_mapHost.SelectionChanged -= OnMapHostSelectionChanged;
                    // The field is nulled after disposal so a later Close skips ClearSelection.
                    m_mapHost.Dispose();
                    m_mapHost = null;
                }

                if (m_hlkSelectMap != null)
                {
                    m_hlkSelectMap.Click -= OnHyperlinkSelectMapClick;
                    m_hlkSelectMap = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
