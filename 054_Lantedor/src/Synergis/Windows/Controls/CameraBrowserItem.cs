namespace Lantedor.Synergis.Windows.Controls
{
    using System;
    using System.Windows.Controls;
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Windows.Data.EntityBrowser;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using Lantedor.Workspace.Commands;


    /// <summary>
    /// Browser item for Camera entity.
    /// </summary>
    [EntityBrowserItem(EntityType.Camera)]
    public class CameraBrowserItem : BrowserItem
    {
        #region Constructor (s)

        /// <summary>
        /// Thumbnails are used only in the compact edition; elsewhere the item keeps the icon from
        /// the base class and never subscribes to the thumbnail service.
        /// </summary>
        public CameraBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
            : base(workspace, presenter, entity as IBOCamera)
        {
            if (FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                var service = workspace.Services.Get<IThumbnailService>();
                if (service != null)
                {
                    // An initial request is made before subscribing so the item shows a thumbnail
                    // without waiting for the first update notification.
                    this.RefreshThumbnail();
                    // The subscription is held weakly, so the service does not keep this item alive
                    // once it is discarded.
                    global::System.Windows.WeakEventManager<IThumbnailService, EventArgs>.AddHandler(service, "ThumbnailsUpdated", this.OnThumbnailServiceThumbnailsUpdated);
                }
            }
        }

        #endregion

        #region Methods

        private void RefreshThumbnail()
        {
            IThumbnailService service = this.m_workspace.Services.Get<IThumbnailService>();
            if (service != null)
            {
                // Each request is keyed by this entity's GUID, and every update notification
                // triggers a new request, even when another camera changed.
                var key = new ThumbnailKey(this.Guid, true);
                service.BeginRetrieve(key, this.OnThumbnailRetrieved, null);
            }
        }

        /// <summary>
        /// Called when the invalidation state of the BrowserItem changed.
        /// </summary>
        /// <param name="flags">The invalidation flags.</param>
        protected override void OnInvalidated(ValidFlags flags)
        {
            base.OnInvalidated(flags);
            // Only property invalidations can change the icon; other flags are passed to the base
            // class alone.
            if (flags.HasFlag(ValidFlags.Property))
            {
                this.UpdateIcon();
            }
        }

        /// <summary>
        /// Called when the thumbnail service notifies of a new thumbnail.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void OnThumbnailServiceThumbnailsUpdated(object sender, EventArgs e)
        {
            this.RefreshThumbnail();
        }

        /// <summary>
        /// Called when the manager encounters the response from the server regarding the target thumbnail.
        /// </summary>
        /// <param name="ar">The async result.</param>
        private void OnThumbnailRetrieved(IAsyncResult ar)
        {
            // The service is looked up again on completion rather than captured, so a service
            // removed in the meantime results in the reply being dropped.
            IThumbnailService thumbnailService = this.m_workspace.Services.Get<IThumbnailService>();

            if (thumbnailService != null)
            {
                var imageSource = thumbnailService.EndRetrieve(ar);

                // A null image leaves the current icon in place rather than clearing it.
                if (imageSource != null)
                {
                    this.Icon = imageSource;
                }
            }
        }

        /// <summary>
        /// Handler for double clicking on the browser item.
        /// </summary>
        public override void OnDoubleClick()
        {
            // Double-click opens a preview only in the logical monitor application; in every other
            // application type it does nothing.
            if (m_workspace.ApplicationType == ApplicationType.LogicalMonitor)
            {
                Guid cameraGuid = Guid.Empty;
                if (Type == EntityType.Camera)
                {
                    cameraGuid = Guid;
                }
                // The command is evaluated first so that a preview is never opened where the
                // command manager reports it cannot run.
                EvaluateCommandEventArgs activateMonitorCommand = m_workspace.CommandManager.EvaluateCommand(WorkspaceCommands.ShowVideoPreview, cameraGuid);
                if (activateMonitorCommand.CanExecute)
                {
                    m_workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ShowVideoPreview, cameraGuid);
                }
            }
        }
        #endregion
    }
}
