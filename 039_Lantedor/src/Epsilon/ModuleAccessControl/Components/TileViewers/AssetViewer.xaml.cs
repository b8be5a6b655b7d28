/*
 * Shows an asset's photo, name and description as a viewer placed below a tile, and collapses
 * itself when there is nothing to show. Each Update from the tile host first passes the context to
 * the base class, then refreshes the three displayed values from CurrentData. The first refresh
 * attaches a handler to the proxy's entity invalidation event, so that remote changes to the shown
 * asset trigger another refresh. Dispose detaches that handler.
 */
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Events;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleAccessControl.Components.TileViewers
{
    /// <summary>
    /// Interaction logic for AssetViewer.xaml
    /// </summary>
    public partial class AssetViewer : Lantedor.Synergis.Tiles.Plugins.TilePluginBase, ITileViewerView
    {
        #region Dependency Properties

        /// <summary>
        /// These dependency properties hold the values the view displays; the public wrappers below
        /// only allow them to be set from inside this class.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(AssetViewer));

        public static readonly DependencyProperty EntityNameProperty = DependencyProperty.Register("EntityName", typeof(string), typeof(AssetViewer));

        public static readonly DependencyProperty PhotoProperty = DependencyProperty.Register("Photo", typeof(ImageSource), typeof(AssetViewer));

        #endregion

        #region Member Variables

        /// <summary>
        /// Set by the first UpdateStatus call so that the invalidation handler is attached at most
        /// once; it is never reset.
        /// </summary>
        private bool m_bInitialized;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public AssetViewer()
        {
            InitializeComponent();
        }

        #endregion

        #region ITileViewerView implementation

        /// <inheritdoc />
        public IContentInfoViewer ContentInfoViewer => null;

        /// <inheritdoc />
        public IList<Control> ContextMenuItems => null;

        /// <inheritdoc />
        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            private set => SetValue(DescriptionProperty, value);
        }
        
        /// <inheritdoc />
        public string EntityName
        {
            get => (string)GetValue(EntityNameProperty);
            private set => SetValue(EntityNameProperty, value);
        }

        /// <inheritdoc />
        Visibility ITileViewerView.Visibility
        {
            // Maps the interface member onto the element's own Visibility, so interface callers
            // and UpdateStatus read and write the same value.
            get => Visibility;
            set => Visibility = value;
        }

        /// <inheritdoc />
        public ImageSource Photo
        {
            get => (ImageSource)GetValue(PhotoProperty);
            private set => SetValue(PhotoProperty, value);
        }

        /// <inheritdoc />
        public TileViewPlacement Placement => TileViewPlacement.Bottom;

        #endregion

        #region Overrides

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Removes the handler added by the first UpdateStatus; when Proxy is null nothing is
            // removed.
            UnsubscribeProxy();
        }

        /// <inheritdoc />
        public override void Update(Lantedor.Synergis.Common.Interfaces.Tiles.ITilePluginContext context)
        {
            // UpdateStatus runs after the base update and reads CurrentData and Proxy as the base
            // call leaves them.
            base.Update(context);
            UpdateStatus();
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Reads "AssetGuid" first, then "GuestGuid", and returns Guid.Empty for null content or
        /// when neither key exists; unboxing throws if the stored value is not a Guid.
        /// </summary>
        private static Guid GetAssetGuid(Lantedor.Synergis.Common.Interfaces.Contents.IContent content)
        {
            Guid assetGuid = Guid.Empty;

            if (content != null)
            {
                //Works for the new structure
                if (content.Contains("AssetGuid"))
                {
                    assetGuid = (Guid)content["AssetGuid"];
                }//Works for the old structure
                else if (content.Contains("GuestGuid"))
                {
                    assetGuid = (Guid)content["GuestGuid"];
                }
            }

            return assetGuid;
        }

        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Changes made by this client are skipped, so only remote updates can cause a refresh.
            if (e.IsLocalUpdate)
            {
                //we don't require updating this tile viewer when the asset is updated by us
                return;
            }

            Guid assetGuid = GetAssetGuid(CurrentData);

            // Guid.Empty means no asset is identified, so no update entry could match.
            if (assetGuid != Guid.Empty)
            {
                foreach (EventUpdateData item in e.Updates)
                {
                    //Checking if the updated entity GUID is equal to a asset guid currently displayed and the valid flag includes either Deleted or Invalidated
                    if (item.EntityGuid == assetGuid && (((item.ValidFlag & ValidFlag.Invalidated) != 0) || ((item.ValidFlag & ValidFlag.Deleted) != 0)))
                    {
                        UpdateStatus();
                        // One refresh covers any further matching entries in the same event, so
                        // the scan stops here.
                        return;
                    }
                }
            }
        }

        private void UpdateStatus()
        {
            ImageSource photo = null;
            string entityName = string.Empty;
            string description = string.Empty;

            // The flag is set even when Proxy is null, so a proxy that appears later is never
            // subscribed to.
            if (!m_bInitialized)
            {
                SubscribeProxy();
                m_bInitialized = true;
            }

            var visible = false;

            // Data that is not IAssetContent keeps the defaults above: no photo, empty text,
            // collapsed viewer.
            IAssetContent assetContent = CurrentData as IAssetContent;

            if (assetContent != null)
            {
                photo = assetContent.Photo;
                entityName = assetContent.Name;
                description = assetContent.Description;
                // Visibility depends only on the photo; an asset with a name but no photo stays
                // collapsed.
                visible = (photo != null);
            }

            Visibility = visible ? Visibility.Visible : Visibility.Collapsed;

            // All three values are written on every refresh so that text from a previously shown
            // asset is cleared.
            Photo = photo;
            Description = description;
            EntityName = entityName;
        }

        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }



        #endregion
    }
}
