/*
 * Turns a door's automatic-unlock-schedule override on or off, with the door's Guid as the command
 * parameter. The override counts as active when the door has an AutoUnlockOverride value or when
 * its AutoUnlockOverridable behavior is active. Evaluate uses this to flip the menu icon and label
 * between override and cancel. Execute clears both sources after the user confirms unit
 * synchronization, or opens the override dialog when neither is active. The public static Evaluate
 * and Execute overloads carry all of the logic, so other callers holding only a workspace and a
 * door Guid can reuse it.
 */
using System;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.ViewModels;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Resources.Properties;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Options;
using Lantedor.Workspace.Commands;
using OverrideDoorDlg = Lantedor.AccessControl.Windows.Controls.Doors.OverrideDoorDlg;

namespace Lantedor.Epsilon.ModuleAccessControl.Commands
{
    /// <summary>
    /// Override unlock schedule command
    /// </summary>
    [SupportedApplicationType(ApplicationType.Sentinel)]
    [FeatureAvailability(new[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    public sealed class OverrideScheduleCommand : WorkspaceCommand
    {
        /// <summary>
        /// Gets the category of the command.
        /// </summary>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Doors;

        /// <summary>
        /// Gets the icon of the command.
        /// </summary>
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.UnlockSchedule);

        /// <summary>
        /// Gets the command ID.
        /// </summary>
        public override Guid Id => WorkspaceCommands.OverrideUnlockSchedule;

        /// <summary>
        /// Name of the command
        /// </summary>
        public override string Name => TLanguage.GetString(2633);

        /// <summary>
        /// Priority of this command inside a command group.
        /// </summary>
        /// <value>
        /// The high priority number displays the command before the command with lower priority number.
        /// </value>
        public override int Priority => 2;

        /// <summary>
        /// Gets the command scope.
        /// </summary>
        public override CommandScope Scope => CommandScope.Generic;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverrideScheduleCommand" /> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public OverrideScheduleCommand(IWorkspace workspace)
            : base(workspace)
        {
        }

        /// <summary>
        /// Evaluates the command.
        /// </summary>
        /// <param name="args">The <see cref="EvaluateCommandEventArgs"/> instance containing the event data.</param>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            base.Evaluate(args);

            // Only a Guid parameter is handled. Any other parameter, or a handler that already
            // claimed the event, leaves the base result untouched.
            if (!args.Handled && args.Parameter is Guid uniqueId)
            {
                // The static overload already sets CanExecute and Handled when the door exists.
                // When the door is not found, it returns whatever CanExecute the base left, and
                // the next line still marks the event handled.
                args.CanExecute = Evaluate(Workspace, uniqueId, args);
                args.Handled = true;
            }
        }

        // Returns the CanExecute value it leaves in args. For example, a door with an active
        // behavior, no master role and the AutoUnlockOverride privilege gets the cancel icon and
        // label, and the result is true.
        public static bool Evaluate(IWorkspace workspace, Guid doorId, EvaluateCommandEventArgs args)
        {
            var door = workspace.Proxy.EntityManager.GetEntity<IBODoor>(doorId);

            if (door != null)
            {
                // Marking the event handled as soon as the door resolves stops other handlers from
                // changing the label set below.
                args.Handled = true;

                var isAutoUnlockOverrideActive = false;

                if (door.AutoUnlockOverride != null)
                {
                    isAutoUnlockOverrideActive = true;
                }
                else
                {
                    var behavior = door.GetBehavior(BehaviorType.AutoUnlockOverridable);

                    if (behavior?.Active == true)
                    {
                        isAutoUnlockOverrideActive = true;
                    }
                }

                // The icon and name are set before the master-role check, so a disabled entry
                // still shows which way the toggle would go.
                if (isAutoUnlockOverrideActive)
                {
                    args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.CancelUnlockSchedule);
                    args.OverridenName = TLanguage.GetString(3894);
                }
                else
                {
                    args.OverridenIcon = ImageProvider.GetImageSource(Images.SmallImage.UnlockSchedule);
                    args.OverridenName = TLanguage.GetString(2633);
                }

                // A non-empty master role owner disables the command whatever privileges the user
                // holds.
                if (door.Owners.MasterRole != Guid.Empty)
                {
                    args.CanExecute = false;
                    return false;
                }
                // The privilege is checked against this specific door, not globally.
                args.CanExecute = workspace.Privileges.HasPrivilege(doorId, Privilege.AutoUnlockOverride);
            }
            return args.CanExecute;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="args">The instance containing the event data.</param>
        public override void Execute(ExecuteCommandEventArgs args)
        {
            base.Execute(args);

            if (!args.Handled && args.Parameter is Guid uniqueId)
            {
                // The static Execute returns true only when the door resolves, so an unknown Guid
                // leaves the event open for other handlers.
                args.Handled = Execute(Workspace, uniqueId);
            }
        }

        // Takes no action on an unknown door and returns false. On a known door it returns true
        // even if the user declines the synchronization prompt.
        public static bool Execute(IWorkspace workspace, Guid doorId)
        {
            bool result = false;
            var door = workspace.Proxy.EntityManager.GetEntity<IBODoor>(doorId);

            if (door != null)
            {
                var behavior = door.GetBehavior(BehaviorType.AutoUnlockOverridable);
                // A missing behavior counts as inactive, as in Evaluate, which uses ?. on the
                // same call.
                var active = behavior?.Active == true;
                var doorAutoUnlockOverride = door.AutoUnlockOverride;
                // Undo unlock
                if (doorAutoUnlockOverride != null || active)
                {
                    // If the user declines the prompt, neither the override value nor the behavior
                    // is changed, and nothing is saved.
                    if (CheckUnitSynchronization(workspace))
                    {
                        if (doorAutoUnlockOverride != null)
                        {
                            door.AutoUnlockOverride = null;
                        }

                        if (active)
                        {
                            behavior.Active = false;
                            door.UpdateBehavior(behavior);
                        }
                        // Both changes are saved in a single datastore update after they are
                        // applied to the in-memory door.
                        workspace.Proxy.EntityManager.SafeUpdateDS();
                    }
                }
                else
                {
                    using (var dlg = new OverrideDoorDlg())
                    {
                        dlg.Initialize(workspace, door.EntityGuid);
                        dlg.ShowDialog();
                    }
                }

                // Runs after either branch so the command is evaluated again and its label and
                // icon match the new override state.
                workspace.CommandManager.InvalidateCommand(WorkspaceCommands.OverrideUnlockSchedule, null);
                result = true;
            }
            return result;
        }

        // Returns true without a prompt when the user has turned off the confirmation option.
        // Otherwise it returns true only when the user picks the first choice.
        private static bool CheckUnitSynchronization(IWorkspace workspace)
        {
            // A missing UserInteraction options group means the prompt is always shown.
            bool shouldAskBeforeSync = true;
            var options = workspace.Options["UserInteraction"];
            if (options != null)
            {
                // The stored value is unboxed directly, so the option must hold a bool.
                shouldAskBeforeSync = (bool)options["AskBeforeAccessControlUnitSync"];
            }

            if (!shouldAskBeforeSync)
            {
                return true;
            }
            
            var result = EmoMessageBox.Show(TLanguage.GetString(8092), String.Empty, 
                                            TLanguage.GetString(25), 
                                            TLanguage.GetString(1967), String.Empty, 
                                            TLanguage.GetString(2569), 
                                            EmoMessageBoxImage.Warning);
            // Any answer other than the second choice, with the optional box checked, saves the
            // preference. Later calls then skip the prompt and proceed.
            if (result.Input != EmoMessageBoxInput.ChoiceTwo && result.IsOptionalChecked)
            {
                workspace.Options["UserInteraction"]["AskBeforeAccessControlUnitSync"] = false;
                workspace.Options.Save();
            }
            return result.Input == EmoMessageBoxInput.ChoiceOne;
        }
    }
}
