namespace Lantedor.VideoSurveillance.Module.ContextualActions.SystemStatus
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Reporting.SystemStatus.Providers;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.VideoSurveillance.Interfaces.Services;
    using Lantedor.VideoSurveillance.Module.Pages.SystemStatus.Providers;
    using Lantedor.Workspace;

    /// <summary>
    /// Block entity contextual action applied to the synergis system status report page.
    /// </summary>
    [ContextualAction(200)]
    public sealed class BlockCamerasContextualAction : SystemStatusContextualAction
    {
        /// <summary>
        /// This is the column name in the camera status rows that holds the user level of an
        /// existing block.
        /// </summary>
        private const string CameraBlockingUserLevel = "CameraBlockingUserLevel";

        #region Overridden methods and properties

        /// <summary>
        /// Gets contextual action identity.
        /// </summary>
        public override Guid Id => new Guid("{9CB709E3-B0EB-479C-BF4E-144356585194}");

        #region Constructor
        /// <summary>
        /// Main constructor.
        /// </summary>
        public BlockCamerasContextualAction()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Block);
            Name = TLanguage.GetString(8723);
        }

        #endregion

        /// <summary>
        /// Determine whether this action can run.
        /// </summary>
        /// <param name="context">Context</param>
        /// <returns>True if this system status context allows this action to run.</returns>
        public override bool CanExecute(ISystemStatusContextualActionContext context)
        {
            // The action applies only to the camera system status provider.
            var doesContextAllowToRun = ProviderIsOfType(context.Provider, typeof(CameraSystemStatusProvider));

            if (!doesContextAllowToRun || Workspace == null || context.SelectedEntities.Count <= 0 || Proxy == null || !Proxy.IsLoggedOn)
            {
                return false;
            }

            // Two privilege checks apply. The general BlockUnblockVideo privilege is checked here,
            // and CanBlockCamera then checks the privilege per camera.
            if (!Workspace.Privileges.HasPrivilege(Privilege.BlockUnblockVideo))
            {
                return false;
            }

            // This implementation is different than the contextual action version in the CameraListContextActions because we also need to check if the camera is blocked.
            // This contextual action is applied also in the camera system status page, where skipping that check could lead to block camera already blocked.
            var provider = context.Provider as CameraSystemStatusProvider;
            if (null != provider)
            {
                // The action is enabled as soon as one selected row can be blocked. The other rows
                // are filtered again in Execute.
                foreach (var row in provider.SelectedEntities)
                {
                    if (CanBlockCamera(row))
                    {
                        return true;
                    }
                }

                return false;
            }

            return doesContextAllowToRun;
        }

        /// <summary>
        /// Executes this contextual action on the specified context.
        /// </summary>
        /// <param name="context">Context used by this contextual action.</param>
        /// <returns>True if the execution succeeded, otherwise false.</returns>
        public override bool Execute(ISystemStatusContextualActionContext context)
        {
            if (Proxy != null && Proxy.IsLoggedOn)
            {
                var provider = context.Provider as CameraSystemStatusProvider;
                if (null != provider)
                {
                    var cameraToBlock = new List<Guid>();
                    foreach (var row in provider.SelectedEntities)
                    {
                        if (CanBlockCamera(row))
                        {
                            // Only rows that pass CanBlockCamera are blocked, so a mixed selection
                            // blocks just the eligible cameras.
                            cameraToBlock.Add((Guid)row["SourceEntityGuid"]);
                        }
                    }

                    if (cameraToBlock.Count > 0)
                    {
                        var videoService = Workspace.Services.Get<IVideoService>();
                        if (videoService != null)
                        {
                            // The block starts now and has no end, since the end time is
                            // DateTime.MaxValue.
                            videoService.BlockVideo(cameraToBlock, DateTime.UtcNow, DateTime.MaxValue, TimeSpan.Zero);
                        }
                    }

                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Determine if the security identity that is currently logged in has the right to block a camera.
        /// </summary>
        /// <param name="row">The camera to block.</param>
        /// <returns>true if the camera can be blocked by the user, false otherwise.</returns>
        private bool CanBlockCamera(DataRow row)
        {
            Guid sourceEntity = (Guid)row["SourceEntityGuid"];
            if (!Workspace.Privileges.HasPrivilege(sourceEntity, Privilege.BlockUnblockVideo))
            {
                return false;
            }

            var videoService = Workspace.Services.Get<IVideoService>();
            IBOCamera boCamera = Proxy.EntityManager.GetEntity<IBOCamera>((Guid)row["SourceEntityGuid"]);
            // Only native cameras that resolve, with the video service present, can be blocked.
            if (boCamera == null || !boCamera.IsNative || videoService == null)
            {
                return false;
            }

            // We check here that we don't block an entity if we are the top in block security level
            if (videoService.GetUserBlockingSecurityLevel(sourceEntity) >= 254)
            {
                return false;
            }

            // If the row already shows a block and both columns hold values, blocking is allowed
            // only when the user's level is at or below the stored level. For example, a user at
            // level 3 may re-block a camera blocked at level 5, but not one blocked at level 2.
            if (!(row["CameraBlocking"] is DBNull) && !(row[CameraBlockingUserLevel] is DBNull) && (bool)row["CameraBlocking"])
            {
                if (videoService.GetUserBlockingSecurityLevel(sourceEntity) <= (int)row[CameraBlockingUserLevel])
                {
                    return true;
                }
            }
            else
            {
                // If the camera is not blocked, or either column is DBNull, the camera can be
                // blocked.
                return true;
            }

            return false;
        }

        #endregion
    }
}
