/*
 * Declares the block-video command for the entity and local scopes, gated by a feature identifier
 * and the BlockUnblockVideo privilege. The checks are AND-ed onto the base results for visibility
 * (privilege only), evaluation, gesture support and input support. Because of this, the base logic
 * can disable the command but these checks can never enable it. Execution is left to the base
 * class.
 */
using System;
using System.Windows.Media;

using Lantedor.Platform.Resources;

using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;

using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Window.Events;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using PrivilegeEnum = Lantedor.Synergis.Common.Enumerations.Privilege; 

using Lantedor.Workspace.Commands;
using System.Windows.Input;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Represents the video blocking command.
    /// </summary>
    [Synergis.Common.Config.Enumerations.FeatureAvailability(new[] { "38454E56-D473-411E-A2D8-4DF95D8CFC83" })]
    public sealed class BlockVideoCommand : WorkspaceCommand
    {
        //-----------------------------------------------------------------------------------
        #region Properties

        public override ICommandInfoGroup Group
        {
            get
            {
                return WorkspaceCommandGroups.Cameras;
            }
        }

        public override ImageSource Icon
        {
            get
            {
                return ImageProvider.GetImageSource(Images.SmallImage.Nopicture);
            }
        }

        public override Guid Id
        {
            get
            {
                return WorkspaceCommands.BlockVideo;
            }
        }

        public override bool IsVisible
        {
            get
            {
                // Visibility adds only the privilege check; the feature identifier is enforced by
                // the class attribute and the three members below.
                return base.IsVisible &&
                    Workspace.Proxy.SecurityManager.IsPrivilegeGranted((Guid)PrivilegeEnum.BlockUnblockVideo);
            }
        }

        public override string Name
        {
            get
            {
                return TLanguage.GetString(8723);   // Block video
            }
        }

        public override Lantedor.Workspace.Commands.CommandScope Scope
        {
            get 
            { 
                return CommandScope.Entity | CommandScope.Local; 
            }
        }
        #endregion

        //-----------------------------------------------------------------------------------
        #region Constructor

        public BlockVideoCommand(IWorkspace workspace)
            : base(workspace)
        {
        }

        #endregion

        //-----------------------------------------------------------------------------------
        #region Public methods

        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            base.Evaluate(args);
            // This runs after base.Evaluate, so &= can only turn CanExecute from true to false.
            // Handled is left as the base set it.
            args.CanExecute &=
                FeatureAvailabilityManager.Instance.IsAvailable(new[] { "38454E56-D473-411E-A2D8-4DF95D8CFC83" }) &&
                Workspace.Proxy.SecurityManager.IsPrivilegeGranted((Guid)PrivilegeEnum.BlockUnblockVideo);
        }

        public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
        {
            // The identifier string here is the same as in the class attribute and appears four
            // times in this class, so all copies must change together.
            return base.IsInputGestureTypeSupported(gestureType) && 
                   FeatureAvailabilityManager.Instance.IsAvailable(new[] { "38454E56-D473-411E-A2D8-4DF95D8CFC83" }) &&
                   Workspace.Proxy.SecurityManager.IsPrivilegeGranted((Guid)PrivilegeEnum.BlockUnblockVideo);
        }

        public override bool IsInputSupported(InputEventArgs args)
        {
            // Raw input is rejected under the same conditions as gestures, so a key or mouse
            // action cannot run the command when the feature is unavailable or the privilege is
            // missing.
            return base.IsInputSupported(args) && 
                   FeatureAvailabilityManager.Instance.IsAvailable(new[] { "38454E56-D473-411E-A2D8-4DF95D8CFC83" }) &&
                   Workspace.Proxy.SecurityManager.IsPrivilegeGranted((Guid)PrivilegeEnum.BlockUnblockVideo);

        }
        #endregion
    }
}
