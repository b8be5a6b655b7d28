namespace Lantedor.VideoSurveillance.Module.ContextualActions
{
    using System;
    using System.Collections.Generic;

    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Workspace;

    /// <summary>
    /// Contextual action to ping single or multiple video units.
    /// </summary>
    [ContextualAction(150, "{534BD753-DDEB-40DA-9B99-2CEAFAE55907}")]
    public sealed class PingUnitContextualAction : CommonTaskContextualAction
    {
        #region Overridden methods and properties

        /// <summary>
        /// Gets contextual action identity.
        /// </summary>
        public override Guid Id => new Guid("{0A111358-101C-4EA4-8C8B-1B10469D6202}");

        /// <summary>
        /// Initializes a new instance of the PingUnitContextualAction class.
        /// </summary>
        public PingUnitContextualAction()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Action);
            Name = TLanguage.GetString(9466);
        }

        /// <summary>
        /// Determines whether this contextual action can be executed according to the specified context.
        /// </summary>
        /// <param name="context">Context used to determine if the command can execute.</param>
        /// <returns>
        /// True if the command can be executed given the context, false otherwise.
        /// </returns>
        public override bool CanExecute(IConfigurationContextualActionContext context)
        {
            if (!base.CanExecute(context))
            {
                return false;
            }

            // Every entity must be a unit or a camera that passes the filters below. The
            // first entity that fails disables the action.
            var isDevice = true;

            if ((context.SelectedEntities != null) && (context.SelectedEntities.Count > 0))
            {
                foreach (var selectedEntity in context.SelectedEntities)
                {
                    // The entity is fetched as IBOEntity first, so its Type can be tested before
                    // casting to IBOCamera.
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>(selectedEntity);

                    if (null != entity)
                    {
                        switch (entity.Type)
                        {
                            // For a unit, continue skips the reset below, so the entity
                            // is accepted.
                            case EntityType.Unit:
                                continue;
                            case EntityType.Camera:
                                var camera = (IBOCamera)entity;
                                // Federated, ghost, wearable and sequence cameras break out of the
                                // switch into the reset, which disables the action.
                                if (camera.IsFederated || camera.IsGhostCamera || camera.IsWearableCamera || camera.IsSequence)
                                {
                                    break;
                                }

                                continue;
                        }
                    }

                    // This is reached by an entity that could not be resolved, an entity of
                    // another type, or a camera that was filtered out.
                    isDevice = false;
                    break;
                }
            }
            else
            {
                // An empty or null selection never enables the action.
                isDevice = false;
            }

            return isDevice;
        }

        /// <summary>
        /// Executes this contextual action on the specified context.
        /// </summary>
        /// <param name="context">Context used by this contextual action.</param>
        /// <returns>True if the execution succeed, otherwise false.</returns>
        public override bool Execute(IConfigurationContextualActionContext context)
        {
            if ((context.SelectedEntities != null) && (context.SelectedEntities.Count > 0))
            {
                var units = new List<Guid>();

                foreach (var selectedEntity in context.SelectedEntities)
                {
                    // A unit is pinged directly. Any other Guid is tried as a camera, and the
                    // camera's unit is pinged instead.
                    var unit = Proxy.EntityManager.GetEntity<IBOUnit>(selectedEntity);

                    if (unit != null)
                    {
                        units.Add(unit.EntityGuid);
                    }
                    else
                    {
                        var camera = Proxy.EntityManager.GetEntity<IBOCamera>(selectedEntity);

                        // These are the same camera exclusions as in CanExecute, so filtered
                        // cameras are skipped without any error.
                        if ((camera != null) && !camera.IsFederated && !camera.IsGhostCamera && !camera.IsWearableCamera && !camera.IsSequence)
                        {
                            // A camera adds its unit's Guid. Cameras that share a unit add it more
                            // than once.
                            units.Add(camera.Unit);
                        }
                    }
                }

                if (units.Count > 0)
                {
                    var unitExtensionService = Workspace.Services.Get<IUnitExtensionService>();

                    // When the service is missing, no ping is sent, yet true is still returned for
                    // a non-empty selection.
                    unitExtensionService?.Ping(units);
                }

                return true;
            }

            return false;
        }

        #endregion
    }
}
