/*
 * Handles four workspace commands on an intrusion area: recursive disarm, perimeter arm, master
 * arm and trigger alarm. Each command has an evaluate handler and an execute handler. The evaluate
 * handler enables the command only when the workspace's privileges include the required privilege.
 * The execute handler takes the area from the command parameter, asks the user to confirm, and
 * starts the operation off the UI thread. Initialize must supply the workspace before any handler
 * runs, because the evaluate handlers and the arming dialog read it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.IntrusionDetection.Common;
using Lantedor.IntrusionDetection.Windows.Controls.IntrusionArea;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Area;
using Lantedor.Synergis.Common.Interfaces.Commands;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Commands;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Epsilon.ModuleIntrusionDetection.Contents
{
    /// <summary>
    /// Intrusion area content command handler
    /// </summary>
    public sealed class AreaContentCommandHandler : IAreaContentCommandHandler
    {
        /// <summary>
        /// Assigned only in Initialize; until then the evaluate handlers and
        /// ArmIntrusionAreasRecursive would dereference null.
        /// </summary>
        private IWorkspace m_workspace;

        #region Implementation of IContentCommandHandler

        /// <summary>
        /// Gets a list of command handlers.
        /// </summary>
        public IList<ICommandHandler> CommandHandlers
        {
            get
            {
                // Each read of the property builds a new list and new handler objects, pairing
                // every command with its evaluate and execute callbacks.
                return new List<ICommandHandler>
                {
                    new CommandHandler(
                        WorkspaceCommands.IntrusionAreaDisarmRecursive,
                        OnIntrusionAreaDisarmRecursiveCommandEvaluated,
                        OnIntrusionAreaDisarmRecursiveCommandExecuted),
                    new CommandHandler(
                        WorkspaceCommands.IntrusionAreaPerimeterArmRecursive,
                        OnIntrusionAreaPerimeterArmRecursiveCommandEvaluated,
                        OnIntrusionAreaPerimeterArmRecursiveCommandExecuted),
                    new CommandHandler(
                        WorkspaceCommands.IntrusionAreaTriggerAlarmRecursive,
                        OnIntrusionAreaTriggerAlarmRecursiveCommandEvaluated,
                        OnIntrusionAreaTriggerAlarmRecursiveCommandExecuted),
                    new CommandHandler(
                        WorkspaceCommands.IntrusionAreaMasterArmRecursive,
                        OnIntrusionAreaMasterArmRecursiveCommandEvaluated,
                        OnIntrusionAreaMasterArmRecursiveCommandExecuted),
                };
            }
        }
        #endregion

        #region Command arm intrusion area recursive
        private void OnIntrusionAreaDisarmRecursiveCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Disarm, perimeter arm and master arm all use the ArmDisarmIntrusionArea privilege;
            // only trigger alarm checks a different one.
            args.CanExecute = m_workspace.Privileges.HasPrivilege(Synergis.Common.Enumerations.Privilege.ArmDisarmIntrusionArea);
            args.Handled = true;
        }

        private void OnIntrusionAreaDisarmRecursiveCommandExecuted(IWorkspaceCommand workspaceCommand, ExecuteCommandEventArgs args)
        {
            // Any parameter that is null or not an IBOArea leaves args unhandled, and nothing
            // runs.
            IBOArea area = args.Parameter as IBOArea;
            if (area != null)
            {
                if (AskConfirmation(Synergis.Common.Enumerations.EntityType.Area, area))
                {
                    // The disarm runs on a thread-pool thread so the UI thread returns right after
                    // confirmation; its outcome is not awaited here.
                    ThreadPool.QueueUserWorkItem(a =>
                    {
                        area.DisarmIntrusionAreas();
                    });
                }
                // Handled is set whether the user confirmed or declined, provided the parameter
                // was an area.
                args.Handled = true;
            }
        }

        private void OnIntrusionAreaMasterArmRecursiveCommandEvaluated(IWorkspaceCommand workspaceCommand, EvaluateCommandEventArgs args)
        {
            args.CanExecute = m_workspace.Privileges.HasPrivilege(Synergis.Common.Enumerations.Privilege.ArmDisarmIntrusionArea);
            args.Handled = true;
        }

        private void OnIntrusionAreaMasterArmRecursiveCommandExecuted(IWorkspaceCommand workspaceCommand, ExecuteCommandEventArgs args)
        {
            IBOArea area = args.Parameter as IBOArea;
            if (area != null)
            {
                if (AskConfirmation(Synergis.Common.Enumerations.EntityType.Area, area))
                {
                    // masterArm true limits the dialog to MasterArm-scope armings; the returned
                    // bool (whether the dialog was accepted) is discarded.
                    ArmIntrusionAreasRecursive(area, masterArm: true);
                }
                args.Handled = true;
            }
        }

        private void OnIntrusionAreaPerimeterArmRecursiveCommandEvaluated(IWorkspaceCommand workspaceCommand, EvaluateCommandEventArgs args)
        {
            args.CanExecute = m_workspace.Privileges.HasPrivilege(Synergis.Common.Enumerations.Privilege.ArmDisarmIntrusionArea);
            args.Handled = true;
        }

        private void OnIntrusionAreaPerimeterArmRecursiveCommandExecuted(IWorkspaceCommand workspaceCommand, ExecuteCommandEventArgs args)
        {
            IBOArea area = args.Parameter as IBOArea;
            if (area != null)
            {
                if (AskConfirmation(Synergis.Common.Enumerations.EntityType.Area, area))
                {
                    // masterArm false limits the dialog to PerimeterArm-scope armings.
                    ArmIntrusionAreasRecursive(area, masterArm: false);
                }
                args.Handled = true;
            }
        }

        private void OnIntrusionAreaTriggerAlarmRecursiveCommandEvaluated(IWorkspaceCommand workspaceCommand, EvaluateCommandEventArgs args)
        {
            // Triggering an alarm needs TriggerIntrusionAlarm, a privilege separate from the one
            // guarding the arm and disarm commands.
            args.CanExecute = m_workspace.Privileges.HasPrivilege(Synergis.Common.Enumerations.Privilege.TriggerIntrusionAlarm);
            args.Handled = true;
        }

        private void OnIntrusionAreaTriggerAlarmRecursiveCommandExecuted(IWorkspaceCommand workspaceCommand, ExecuteCommandEventArgs args)
        {
            IBOArea area = args.Parameter as IBOArea;
            if (area != null)
            {
                if (AskConfirmation(Synergis.Common.Enumerations.EntityType.Area, area))
                {
                    // As with disarm, the alarm is queued to the thread pool and not awaited.
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        area.TriggerIntrusionAlarm();
                    });
                }
                args.Handled = true;
            }
        }
        #endregion

        #region IAreaContentCommandHandler Members

        /// <summary>
        /// Initialize the content command handler with the specified workspace.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            // Stores the workspace whose privileges the evaluate handlers check and which the
            // arming dialog is initialized with.
            m_workspace = workspace;
        }
        #endregion

        #region Private methods.
        /// <summary>
        /// Fills the two placeholders of a resource format string with the entity type's lower-case
        /// plural name and the area's name, then shows a modal message box; returns true only for a
        /// Yes answer, so any other answer cancels the command.
        /// </summary>
        private static bool AskConfirmation(Synergis.Common.Enumerations.EntityType entityType, IBOArea area)
        {
            string entityName = TLanguage.GetString(GlobalTypes.GetEntityDefinition(entityType).PluralNameLowerCaseResourceID);
            var message = string.Format(TLanguage.GetString(6716),
                entityName, area.Name);
            var result = Lantedor.Platform.Windows.Controls.WorkspaceMessageBox.Show(TLanguage.GetString(220), message, TLanguage.GetString(6717), TLanguage.GetString(18));
            return result.Input == Windows.Controls.EmoMessageBoxInput.Yes;
        }

        private bool ArmIntrusionAreasRecursive(IBOArea area, bool masterArm)
        {
            // Maps the flag to a scope: true gives MasterArm, false gives PerimeterArm.
            var targettedArmScope = masterArm ? ArmingData.ArmScope.MasterArm : ArmingData.ArmScope.PerimeterArm;

            // Keeps the order of OrderedArmings and drops every entry whose scope differs. For a
            // master arm, for example, the dialog lists only MasterArm entries.
            var availableArmings = ArmingData.OrderedArmings.Where(x => x.Scope == targettedArmScope).ToList();

            // The using block disposes the dialog once it closes, whatever the result.
            using (var dialog = new ArmIntrusionAreaDialog())
            {
                dialog.Initialize(m_workspace, availableArmings, false);
                // ShowDialog returns a nullable bool, so only an explicit true counts as accepted;
                // false or null falls through to return false.
                if (dialog.ShowDialog() == true)
                {
                    var armingData = dialog.ArmingData;
                    // An accepted dialog with no arming data still returns true but arms nothing.
                    if (armingData != null)
                    {
                        // The arming runs on a task that is not awaited, so the method returns
                        // while the areas are still being armed.
                        Task.Run(() => area.ArmIntrusionAreas(armingData));
                    }
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
