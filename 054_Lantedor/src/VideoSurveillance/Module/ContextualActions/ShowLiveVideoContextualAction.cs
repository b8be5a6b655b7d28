namespace Lantedor.VideoSurveillance.Module.ContextualActions
{
    using System;

    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Workspace;

    /// <summary>
    /// Contextual action to show the last view of the specified camera.
    /// </summary>
    [ContextualAction(250, "{534BD753-DDEB-40DA-9B99-2CEAFAE55907}")]
    public sealed class ShowLiveVideoContextualAction : CommonTaskContextualAction
    {
        #region Overridden methods and properties

        /// <summary>
        /// Gets contextual action identity.
        /// </summary>
        public override Guid Id => new Guid("{ED7A3A58-1C27-49FB-8970-D0B3F2F2F320}");

        /// <summary>
        /// Initializes a new instance of the ShowLiveVideoContextualAction class.
        /// </summary>
        public ShowLiveVideoContextualAction()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Video);
            Name = TLanguage.GetString(2433);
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

            // The action is offered only for a single selected entity.
            if ((context.SelectedEntities != null) && (context.SelectedEntities.Count == 1))
            {
                var cameraGuid = context.SelectedEntities[0];
                // Availability is delegated to the workspace command manager, so the rules for
                // when video preview is allowed stay in one place.
                return Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.ShowVideoPreview, cameraGuid).CanExecute;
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
                var cameraGuid = context.SelectedEntities[0];
                // The command is executed without re-evaluating it. The result is true even if the
                // preview command then does nothing.
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ShowVideoPreview, cameraGuid);
                return true;
            }

            return false;
        }

        #endregion
    }
}
