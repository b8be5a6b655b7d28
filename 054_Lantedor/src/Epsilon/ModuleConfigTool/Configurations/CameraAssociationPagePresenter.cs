using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Config.Configurations;
using Lantedor.Sentinel.Common.Config.Config;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Configurations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleConfigTool.Configurations
{
    /// <summary>
    /// Represents the configuration sub page for the cameras associated with non-camera entities.
    /// </summary>
    [EntityConfigurationSubPage(EntityType.VideoUnit, EntityType.AreaViewLayout,EntityType.Site)]
    [FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
    public sealed class CameraAssociationPagePresenter : ConfigurationSubPagePresenter
    {
        #region Members

        /// <summary>
        /// Holds the loaded entity; edits are written to it and saved with the page.
        /// </summary>
        IBOSupportCameras m_camerasAssociatedEntity;

        #endregion
        #region Properties

        /// <summary>
        /// Gets the list of camera associated with the current entity.
        /// </summary>
        public ObservableCollection<EntityItem> Cameras
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the priority of this entity.
        /// </summary>
        public override int Priority
        {
            get
            {
                // The priority sets the tab order among sub pages; 1300 stays out of the 100x
                // range.
                return 1300;//System configuration pages use 100x range.
            }
        }

        /// <summary>
        /// The tab's image.
        /// </summary>
        public override ImageSource TabImage
        {
            get
            {
                return ImageProvider.GetImageSource(Images.SmallImage.SmallCamera);
            }
        }

        

        /// <summary>
        /// Gets the monitored valid flags.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags
        {
            get
            {
                return ValidFlags.Misc | ValidFlags.Cameras;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates an instance of <see cref="CameraAssociationPagePresenter"/>.
        /// </summary>
        public CameraAssociationPagePresenter()
        {
            Name = TLanguage.GetString(1452);

            Cameras = new ObservableCollection<EntityItem>();
            // Every add, remove or move marks the configuration as changed.
            Cameras.CollectionChanged += CamerasCollectionChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Show the entity browser so we can add new caemras.
        /// </summary>
        public void AddCamera()
        {
            using (EntityBrowserDlg dlg = new EntityBrowserDlg())
            {
                dlg.Initialize(Workspace);

                // Only allow browsing for dictionnary types
                dlg.EntityTypes.Clear();
                // Hierarchical types can be browsed, but only cameras can be selected.
                dlg.EntityTypes.AddRange(GlobalTypes.HierarchichalEntityTypes);

                dlg.SelectableEntityTypes.Clear();
                dlg.SelectableEntityTypes.Add(EntityType.Camera);

                dlg.AllowSynchronizedEntities = true;

                // Exclude the already added cameras.
                IEnumerable<Guid> guidsToBeExcluded = Cameras.Select(m => m.Guid);
                // Excluding cameras already in the list keeps the same camera from being added
                // twice.
                dlg.ExcludedEntities.AddRange(guidsToBeExcluded);

                bool? result = dlg.ShowDialog();
                // A null result, the dialog closing without a choice, counts as cancel.
                if (result.HasValue && result.Value)
                {
                    foreach (Guid guid in dlg.SelectedEntities)
                    {
                        EntityItem item = new EntityItem(Proxy, guid, ImageSize.PixelSmall);
                        Cameras.Add(item);
                    }

                    UpdateCameraList();
                }
            }
        }

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <returns>The view.</returns>
        public override IConfigurationSubPageView CreateView()
        {
            return new CameraAssociationPage();
        }

        /// <summary>
        /// Move a camera down in the list.
        /// </summary>
        public void MoveDownCamera(EntityItem item)
        {
            int index = Cameras.IndexOf(item);
            // For the last item, index + 1 equals Count, so nothing moves; an item not in the list
            // has index -1 and is inserted at 0.
            if (index + 1 < Cameras.Count)
            {
                Cameras.Remove(item);
                Cameras.Insert(index + 1, item);
            }

            UpdateCameraList();
        }

        /// <summary>
        /// Moves the item up in the list
        /// </summary>
        /// <param name="item">The item to move.</param>
        public void MoveUpCamera(EntityItem item)
        {
            int index = Cameras.IndexOf(item);
            // At the edge of the list nothing moves, but the list is still written back.
            if (index > 0)
            {
                Cameras.Remove(item);
                Cameras.Insert(index - 1, item);
            }

            UpdateCameraList();
        }

        /// <summary>
        /// Refresh our internal states.
        /// </summary>
        public override void RefreshData()
        {
            State = ModelState.Loading;

            try
            {
                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(EntityGuid);
                // The entity is read a second time with its type so it can be used through the
                // camera list interface.
                m_camerasAssociatedEntity = Proxy.EntityManager.GetEntity<IBOSupportCameras>(EntityGuid, entity.Type);

                // Clearing and refilling raise CollectionChanged on every step, so each reload
                // also fires the configuration-changed notification.
                Cameras.Clear();
                foreach (Guid guid in m_camerasAssociatedEntity.Cameras)
                {
                    EntityItem item = new EntityItem(Proxy, guid, ImageSize.PixelSmall);
                    Cameras.Add(item);
                }

                SetReadOnly(m_camerasAssociatedEntity.IsReadOnly);

                State = ModelState.Loaded;
            }
            catch
            {
                // Any exception ends in LoadingFailed, and the collection may be left partly
                // filled.
                State = ModelState.LoadingFailed;
            }
        }

        /// <summary>
        /// Removes cameras.
        /// </summary>
        /// <param name="items">The items to remove.</param>
        public void RemoveCameras(IEnumerable<EntityItem> items)
        {
            foreach (EntityItem item in items)
            {
                Cameras.Remove(item);
            }
            UpdateCameraList();
        }

        /// <summary>
        /// If the relevant entity is updated, refresh the page.
        /// </summary>
        protected override void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Updates from this console are skipped, so saving our own list does not reload the
            // page and discard edits in progress.
            if (e.IsLocalUpdate)
            {
                return;
            }

            foreach (EventUpdateData update in e.Updates)
            {
                // Only a Misc or Locks change on this same entity triggers a reload; the break
                // makes several matching updates reload just once.
                if (update.EntityGuid == EntityGuid && (update.IsFlagSet(ValidFlags.Misc) || update.IsFlagSet(ValidFlags.Locks)))
	            {
		            RefreshData();
                    break;
	            }
            }
            base.OnProxyEntityInvalidated(sender, e);
        }

        /// <summary>
        /// Saves the changes.
        /// </summary>
        /// <param name="beforeUnloading">True if the pause is unloading.</param>
        /// <returns>True if the state has changed.</returns>
        protected override bool SaveState(bool beforeUnloading)
        {
            // The list is pushed to the entity before the base save, so the saved value is always
            // the current order, even if no edit called UpdateCameraList.
            UpdateCameraList();
            return base.SaveState(beforeUnloading);
        }

        /// <summary>
        /// Put the page into read-only mode.
        /// </summary>
        /// <param name="isReadOnly"> True if we are in read-only mode. </param>
        protected override void SetReadOnly(bool isReadOnly)
        {
            if (m_camerasAssociatedEntity != null)
            {
                // A federated entity is forced read-only unless its master role is PSIM; the OR
                // keeps any read-only request from the caller, so this can only tighten the mode,
                // never lift it.
                isReadOnly |= m_camerasAssociatedEntity.IsFederated && m_camerasAssociatedEntity.Owners.MasterRoleType != ExternalSystemType.PSIM;
            }
            base.SetReadOnly(isReadOnly);
        }

        /// <summary>
        /// Refreshes the state of the configuration dirty flag.
        /// </summary>
        private void CamerasCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FireConfigurationChanged();
        }

        /// <summary>
        /// Updates the entity viewable cameras.
        /// </summary>
        private void UpdateCameraList()
        {
            // This stays null until RefreshData succeeds, and while it is null, edits change only
            // the on-screen collection.
            if (m_camerasAssociatedEntity != null)
            {
                IEnumerable<Guid> entities = Cameras.Select(c => c.Guid);
                // The whole list is replaced, and its order is the order the cameras are stored
                // in; ToList takes a copy so the entity does not hold a lazy query over the live
                // collection.
                m_camerasAssociatedEntity.Cameras = entities.ToList();
            }
        }
        #endregion
    }
}
