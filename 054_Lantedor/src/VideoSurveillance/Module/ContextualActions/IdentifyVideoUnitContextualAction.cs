namespace Lantedor.VideoSurveillance.Module.ContextualActions
{
    using System;

    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Routables.Actions;

    /// <summary>
    /// Contextual action used to send an identify action to a video unit.
    /// </summary>
    [ContextualAction(210, "{534BD753-DDEB-40DA-9B99-2CEAFAE55907}")]
    public sealed class IdentifyVideoUnitContextualAction : CommonTaskContextualAction
    {
        #region Overridden methods and properties

        /// <summary>
        /// Gets contextual action identity.
        /// </summary>
        public override Guid Id => new Guid("{7D7D1513-5C9C-434B-A380-52DE27256922}");

        /// <summary>
        /// Initializes a new instance of the IdentifyVideoUnitContextualAction class.
        /// </summary>
        public IdentifyVideoUnitContextualAction()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Unit);
            Name = TLanguage.GetString(5220);
        }

        /// <summary>
        /// Determines whether this contextual action can be executed according to the specified context.
        /// </summary>
        /// <param name="context">Context used to determine if the command can execute.</param>
        /// <returns>True if the command can be executed given the context, false otherwise.</returns>
        public override bool CanExecute(IConfigurationContextualActionContext context)
        {
            if (!base.CanExecute(context))
            {
                return false;
            }

            // The action requires exactly one selected entity that resolves to a video unit.
            if ((context.SelectedEntities != null) && (context.SelectedEntities.Count == 1))
            {
                var videoUnitGuid = context.SelectedEntities[0];
                var videoUnit = Proxy.EntityManager.GetEntity<IBOVideoUnit>(videoUnitGuid);

                if (null != videoUnit)
                {
                    // The unit's capability flags must include SupportIdentify. Other flags that
                    // are set do not matter.
                    if ((videoUnit.VideoUnitCapabilities & VideoUnitCapabilities.SupportIdentify) == VideoUnitCapabilities.SupportIdentify)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Executes this contextual action on the specified context.
        /// </summary>
        /// <param name="context">Context used by this contextual action.</param>
        /// <returns>True if the execution succeed, otherwise false.</returns>
        public override bool Execute(IConfigurationContextualActionContext context)
        {
            if ((context.SelectedEntities != null) && (context.SelectedEntities.Count == 1))
            {
                var videoUnitGuid = context.SelectedEntities[0];
                var videoUnit = Proxy.EntityManager.GetEntity<IBOVideoUnit>(videoUnitGuid);

                if (null != videoUnit)
                {
                    // The action is routed through the role that masters the unit. If that role
                    // cannot be resolved, nothing is sent and false is returned.
                    var role = Proxy.EntityManager.GetEntity<IBORole>(videoUnit.Owners.MasterRole);

                    // Send the identify action;
                    if (null == role)
                    {
                        return false;
                    }

                    // The action is addressed to the unit's Guid and sent by its master role.
                    var action = ActionBuilder.Build(ActionType.IdentifyUnit);
                    action.Recipient = videoUnit.EntityGuid;
                    role.SendAction(action);

                    // The audit entry is written only when peripheral-identification auditing is
                    // enabled in the system configuration and the unit resolves as a Direct
                    // entity. A missing configuration counts as disabled.
                    if ((Proxy.EntityManager.SystemConfiguration?.IsEnabledAuditLog(ActivityType.PeripheralIdentification) ?? false)
                        && (Proxy.EntityManager.GetEntity<IBOEntity>(videoUnit.EntityGuid)?.Type == EntityType.Direct))
                    {
                        // The description is built from an empty parameter list with 0 as the
                        // second argument.
                        var info =
                            Platform.Common.Core.Actions.ActionsHelper.BuildActivityTrailInfo(
                                Proxy,
                                ActivityType.PeripheralIdentification,
                                videoUnit.EntityGuid,
                                new Directory.Proxy.Helpers.DescriptionHelper(new System.Collections.Generic.List<Synergis.Common.Interfaces.Parameter>(), 0));

                        // If building the trail info returns null, no audit action is sent. The
                        // identify action has already gone out, and the method still returns true.
                        if (null != info)
                        {
                            var identifyAction =
                                Platform.Common.Core.Actions.ActionsHelper.CreateActionInsertActivityTrails(
                                    Proxy,
                                    new System.Collections.Generic.List<Synergis.Routables.Actions.AuditTrail.ActivityTrailInfo.ActivityTrailInfo> { info });
                            Proxy.EventManager.SendAction(identifyAction);
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
