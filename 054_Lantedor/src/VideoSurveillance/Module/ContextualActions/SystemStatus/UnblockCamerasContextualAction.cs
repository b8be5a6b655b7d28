namespace Lantedor.VideoSurveillance.Module.ContextualActions.SystemStatus
{
    using System;
    using System.Collections.Generic;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Pages.SystemStatus.Providers;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.VideoSurveillance.Interfaces.Services;

    /// <summary>
    /// UnblockCamerasContextualAction class
    /// </summary>
    [ContextualAction(300)]
    public sealed class UnblockCamerasContextualAction : SystemStatusContextualAction
    {
        #region Private Fields

        // String constant for accessing the column "CameraBlockingUserLevel" from the DataRow(since because of circular reference we can not reference the constant).
        private const string CameraBlockingUserLevel = "CameraBlockingUserLevel";

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UnblockCamerasContextualAction"/> class.
        /// </summary>
        public UnblockCamerasContextualAction()
        {
            // The image's name is missing in the first commit: the action shows none.
            Icon = ImageProvider.GetImageSource(Images.SmallImage.None);
            Name = TLanguage.GetString(8724);
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets the action id
        /// </summary>
        public override Guid Id => new Guid("{A7B174D9-9C4F-4C12-B8E3-605E60480311}");

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Returns a boolean indicating whether the system status context action can be executed.
        /// </summary>
        /// <param name="context">
        /// System status context action being verified.
        /// </param>
        /// <returns>
        /// True if the system status contextual action can be executed, otherwise false.
        /// </returns>
        public override bool CanExecute(ISystemStatusContextualActionContext context)
        {
            // Cheap checks come first so a non-camera provider, an empty selection or a signed-out
            // proxy hides the action before any row is read.
            if (!ProviderIsOfType(context.Provider, typeof(CameraSystemStatusProvider)) 
                || Workspace == null
                || context.SelectedEntities.Count <= 0
                || Proxy == null 
                || !Proxy.IsLoggedOn)
            {
                return false;
            }

            // The workspace-wide right is checked before the per-camera loop, so a user without it
            // never triggers entity or service lookups.
            if (!Workspace.Privileges.HasPrivilege(Privilege.BlockUnblockVideo))
            {
                return false;
            }

            var cameraSystemStatusProvider = context.Provider as CameraSystemStatusProvider;
            if (cameraSystemStatusProvider != null)
            {
                // The action is offered as soon as one selected row qualifies; the other rows are
                // not examined.
                foreach (var row in cameraSystemStatusProvider.SelectedEntities)
                {
                    if (CanUnblockCamera(row))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="context">
        /// The Action context.
        /// </param>
        /// <returns>
        /// A boolean indicating whether the action was correctly executed.
        /// </returns>
        public override bool Execute(ISystemStatusContextualActionContext context)
        {
            // Execute checks the sign-in again because the session may have ended between showing
            // the menu and clicking the action.
            if (Proxy == null || !Proxy.IsLoggedOn)
            {
                return false;
            }

            var cameraSystemStatusProvider = context.Provider as CameraSystemStatusProvider;
            if (cameraSystemStatusProvider != null)
            {
                var guidList = new List<Guid>();
                foreach (var row in  cameraSystemStatusProvider.SelectedEntities)
                {
                    if (CanUnblockCamera(row))
                    {
                        guidList.Add((Guid)row["SourceEntityGuid"]);
                    }
                }

                // The service is called only when at least one camera qualified, so an empty list
                // is never sent.
                if (guidList.Count > 0)
                {
                    var videoService = Workspace.Services.Get<IVideoService>();
                    if (videoService != null)
                    {
                        // The unblock starts now (UTC) and has no end, since DateTime.MaxValue is
                        // the latest value the type can hold.
                        videoService.UnblockVideo(guidList, DateTime.UtcNow, DateTime.MaxValue);
                    }
                }

                // This returns true for any camera provider, even when no camera was collected or
                // the video service was missing.
                return true;
            }

            return false;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Checks if the row is a camera that the user is blocking.
        /// </summary>
        /// <param name="row">The selected row.</param>
        /// <returns>True if the user can block this camera, false otherwise.</returns>
        private bool CanBlockCamera(System.Data.DataRow row)
        {
            var entityGuid = (Guid)row["SourceEntityGuid"];
            // The right is also checked per camera, because holding it for the workspace does not
            // grant it on every entity.
            if (!Workspace.Privileges.HasPrivilege(entityGuid, Privilege.BlockUnblockVideo))
            {
                return false;
            }

            var videoService = Workspace.Services.Get<IVideoService>();
            var camera = Proxy.EntityManager.GetEntity<IBOCamera>((Guid)row["SourceEntityGuid"]);
            // Rows whose camera cannot be resolved, is not native, or has no video service
            // available are skipped.
            if ((camera == null) || (camera.IsNative == false) || (videoService == null))
            {
                return false;
            }

            // If the user can not bypass this blocking level, no need to go further.
            if (videoService.GetUserBlockingSecurityLevel(entityGuid) >= 254)
            {
                return false;
            }

            // Both columns are checked for DBNull before the casts, because casting DBNull to bool
            // or int would throw.
            if (!(row["CameraBlocking"] is System.DBNull) && !(row[CameraBlockingUserLevel] is System.DBNull) && (bool)row["CameraBlocking"])
            {
                // A lower user level overrides a higher or equal blocking level. For example, user
                // level 2 may lift a block set at level 5, but user level 6 may not.
                if (videoService.GetUserBlockingSecurityLevel(entityGuid) <= (int)row[CameraBlockingUserLevel])
                {
                    return true;
                }
            }
            else
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if the row is a camera that the user can unblock.
        /// </summary>
        /// <param name="row">The selected row</param>
        /// <returns>True if the user can unblock, false otherwise.</returns>
        private bool CanUnblockCamera(System.Data.DataRow row)
        {
            var entityGuid = (Guid)row["SourceEntityGuid"];
            if (!Workspace.Privileges.HasPrivilege(entityGuid, Privilege.BlockUnblockVideo))
            {
                return false;
            }

            var videoService = Workspace.Services.Get<IVideoService>();
            var camera = Proxy.EntityManager.GetEntity<IBOCamera>((Guid)row["SourceEntityGuid"]);
            // These are the same rules as in the block check, so a missing, non-native or
            // serviceless camera is never offered for unblocking.
            if ((camera == null) || (camera.IsNative == false) || (videoService == null))
            {
                return false;
            }

            // A row qualifies only if it is actively blocked, both columns hold values, and the
            // user's level is less than or equal to the level that set the block. A row with a
            // null or false blocking flag is never offered.
            if (!(row["CameraBlocking"] is System.DBNull) && !(row[CameraBlockingUserLevel] is System.DBNull) && (bool)row["CameraBlocking"] && videoService.GetUserBlockingSecurityLevel(entityGuid) <= (int)row[CameraBlockingUserLevel])
            {
                return true;
            }

            return false;
        }

        #endregion Private Methods
    }
}
