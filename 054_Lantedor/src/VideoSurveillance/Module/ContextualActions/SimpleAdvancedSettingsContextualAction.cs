namespace Lantedor.VideoSurveillance.Module.ContextualActions
{
    using System;
    using System.Collections.Generic;

    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using Lantedor.VideoSurveillance.Module.Dialogs;

    /// <summary>
    /// This action opens the simplified advanced settings dialog for exactly one camera in the
    /// entity browser.
    /// </summary>
    [ContextualAction(500)]
    public sealed class SimpleAdvancedSettingsContextualAction : ContextualAction
    {
        /// <summary>
        /// Gets the ID of this contextual action.
        /// </summary>
        /// <value>The ID of this contextual action.</value>
        public override Guid Id => new Guid("{E3B3EAB2-EAF3-4ED5-8B0A-24B2D5D89289}");

        /// <summary>
        /// The action is offered only in the entity browser context.
        /// </summary>
        public override IList<Guid> SupportedContexts => new List<Guid>() { ContextualActionContextGuids.EntityBrowser };

        public SimpleAdvancedSettingsContextualAction()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Edit);
            Name = TLanguage.GetString(10455);
        }

        /// <summary>
        /// Determines whether this contextual action can be executed according to the specified context.
        /// </summary>
        /// <param name="context">Context used to determine if the command can execute.</param>
        /// <returns>True if the command can be executed given the context, false otherwise.</returns>
        public override bool CanExecute(IContextualActionContext context)
        {
            bool result = false;

            // The action is available only on the compact edition, and only to administrators.
            if (FeatureAvailabilityManager.IsSecurityCenterCompact && Proxy.IsAdministrator)
            {
                var actionContext = context as IEntityBrowserContextualActionContext;
                // Exactly one selected entity is required. Selecting more than one disables the
                // action.
                if (actionContext != null && actionContext.SelectedEntities != null && actionContext.SelectedEntities.Count == 1)
                {
                    var entityGuid = actionContext.SelectedEntities[0];

                    // If the selected Guid is not a camera, the action stays disabled.
                    var boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(entityGuid);
                    if (boCamera != null)
                    {
                        // Only enable for native cameras
                        result = Proxy.EntityManager.GetEntity<IBOVideoUnit>(boCamera.Unit) != null;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Executes this contextual action on the specified context.
        /// </summary>
        /// <param name="context">Context used by this contextual action.</param>
        /// <returns>True if the execution succeed, otherwise false.</returns>
        public override bool Execute(IContextualActionContext context)
        {
            // This check does not repeat the edition check or the video-unit check made in
            // CanExecute. It relies only on administrator rights and on the first selected entity
            // being a camera.
            var result = false;

            if (Proxy != null && Proxy.IsAdministrator)
            {
                if (context is IEntityBrowserContextualActionContext actionContext)
                {
                    var listOfGuids = actionContext.SelectedEntities;
                    if (listOfGuids != null && listOfGuids.Count >= 1)
                    {
                        var cameraEntity = actionContext.SelectedEntities[0];

                        // Only enable for cameras
                        var boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(cameraEntity);

                        if (boCamera != null)
                        {
                            // The dialog is modal and is disposed once it closes. The result is
                            // true regardless of how the user closes it.
                            using (var dlg = new SimpleAdvancedCameraSettingsDlg())
                            {
                                dlg.Initialize(Workspace, cameraEntity);
                                dlg.ShowDialog();
                                result = true;
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
