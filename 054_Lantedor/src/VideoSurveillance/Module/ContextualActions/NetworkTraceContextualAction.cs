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
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Workspace;

    /// <summary>
    /// Contextual action to run a network trace on single or multiple video units.
    /// </summary>
    [ContextualAction(151, "{534BD753-DDEB-40DA-9B99-2CEAFAE55907}")]
    public sealed class NetworkTraceContextualAction : CommonTaskContextualAction
    {
        #region Overridden methods and properties

        /// <summary>
        /// Gets contextual action identity.
        /// </summary>
        public override Guid Id => new Guid("{0A111358-101C-4EA4-8C8B-1B10469D6202}");

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkTraceContextualAction"/> class.
        /// </summary>
        public NetworkTraceContextualAction()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Action);
            Name = TLanguage.GetString(10401);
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

            // A selection counts as devices only while every entity is either a unit or a
            // camera that passes the filters below. The first entity that fails clears this flag
            // and ends the loop.
            var isDevice = true;

            if ((context.SelectedEntities != null) && (context.SelectedEntities.Count > 0))
            {
                foreach (var selectedEntity in context.SelectedEntities)
                {
                    // The entity is fetched as IBOEntity first, so its Type can be read before
                    // casting to a more specific interface.
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>(selectedEntity);

                    if (null != entity)
                    {
                        switch (entity.Type)
                        {
                            // For a unit, continue skips the reset below, so the entity
                            // is accepted.
                            case Lantedor.Synergis.Common.Enumerations.EntityType.Unit:
                                continue;
                            case Lantedor.Synergis.Common.Enumerations.EntityType.Camera:
                                var camera = (IBOCamera)entity;
                                // Federated, ghost, wearable and sequence cameras leave the switch
                                // through break. They then fall through to the reset, which
                                // disables the action for the whole selection.
                                if (camera.IsFederated || camera.IsGhostCamera || camera.IsWearableCamera || camera.IsSequence)
                                {
                                    break;
                                }

                                continue;
                        }
                    }

                    // This is reached by an entity that could not be resolved, an entity of any
                    // other type, or a camera that was filtered out.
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
                // Only unit Guids are collected, because a camera is traced through the unit that
                // hosts it.
                var units = new List<Guid>();

                foreach (var selectedEntity in context.SelectedEntities)
                {
                    var unit = Proxy.EntityManager.GetEntity<IBOUnit>(selectedEntity);

                    if (null != unit)
                    {
                        units.Add(unit.EntityGuid);
                    }
                    else
                    {
                        // When the Guid is not a unit, it is tried as a camera. The same filters
                        // used in CanExecute apply here, so excluded cameras are dropped quietly.
                        var camera = Proxy.EntityManager.GetEntity<IBOCamera>(selectedEntity);
                        if ((null != camera) && !camera.IsFederated && !camera.IsGhostCamera && !camera.IsWearableCamera && !camera.IsSequence)
                        {
                            // A camera adds its unit's Guid, not its own. Two cameras on one unit
                            // therefore add that unit twice.
                            units.Add(camera.Unit);
                        }
                    }
                }

                if (units.Count > 0)
                {
                    // When the service is not registered, nothing is traced, but the method still
                    // returns true because there was a selection.
                    var unitExtensionService = Workspace.Services.Get<IUnitExtensionService>();

                    if (unitExtensionService != null)
                    {
                        unitExtensionService.NetworkTrace(units);
                    }
                }

                return true;
            }

            return false;
        }

        #endregion
    }
}
