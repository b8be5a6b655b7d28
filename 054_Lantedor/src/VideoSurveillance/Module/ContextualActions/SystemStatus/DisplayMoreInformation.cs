namespace Lantedor.VideoSurveillance.Module.ContextualActions.SystemStatus
{
    using System;

    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Reporting.SystemStatus.Providers;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.VideoSurveillance.Windows.Controls.Cameras;

    /// <summary>
    /// This action shows the cameras that are listening to a selected video service extension
    /// application.
    /// </summary>
    [ContextualAction(200)]
    public sealed class DisplayMoreInformation : SystemStatusContextualAction
    {
        #region Overridden methods and properties

        /// <summary>
        /// Gets contextual action identity.
        /// </summary>
        public override Guid Id => new Guid("{570E8C37-BF1E-4402-AF70-970E78884327}");

        #region Constructor

        /// <summary>
        /// Main constructor.
        /// </summary>
        public DisplayMoreInformation()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Information);
            Name = TLanguage.GetString(1351);
        }

        #endregion

        /// <summary>
        /// Determine whether this action can run.
        /// </summary>
        /// <param name="context">Context</param>
        /// <returns>True if this system status context allows this action to run.</returns>
        public override bool CanExecute(ISystemStatusContextualActionContext context)
        {
            // The action applies only to the application system status provider.
            var doesContextAllowToRun = ProviderIsOfType(context.Provider, typeof(ApplicationSystemStatusProvider));

            if (doesContextAllowToRun && Workspace != null && context.SelectedEntities.Count > 0 && Proxy != null && Proxy.IsLoggedOn)
            {
                // The first selected application is read as the user that the provider
                // impersonates. If the user cannot see it, null is returned, which disables the
                // action.
                var app = Proxy.GetSecureEntity<IBOApplication>(context.SelectedEntities[0], context.Provider.UserToImpersonate);

                // The action is enabled only for the VideoServiceExtension application type.
                return app?.AppType == ApplicationType.VideoServiceExtension;
            }

            return false;
        }

        /// <summary>
        /// Executes this contextual action on the specified context.
        /// </summary>
        /// <param name="context">Context used by this contextual action.</param>
        /// <returns>True if the execution succeeded, otherwise false.</returns>
        public override bool Execute(ISystemStatusContextualActionContext context)
        {
            // The first selected entity is passed to the dialog as the application to list. This
            // relies on CanExecute having already confirmed that it exists.
            using (var dlg = new ListeningCameraListDlg(context.SelectedEntities[0]))
            {
                dlg.Initialize(Workspace);
                dlg.ShowDialog();
                return true;
            }
        }

        #endregion
    }
}
