/*
 * Supplies two area-level commands that override or cancel the door unlock schedule across an
 * area. Each command has an evaluate callback that enables it only for users holding the
 * AutoUnlockOverride privilege, and an execute callback that takes the command parameter as an
 * area and asks for confirmation before changing the area. Initialize must store the workspace
 * before any callback runs, because every callback reads it.
 */
using Lantedor.AccessControl.Windows.Controls.Doors;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Extensibility;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Area;
using Lantedor.Synergis.Common.Interfaces.Commands;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Commands;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Commands;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Lantedor.Epsilon.ModuleAccessControl.Contents
{
    /// <summary>
    /// Content Command Handler for the module Access Control.
    /// </summary>
    [Export(typeof(IAreaContentCommandHandler))]
    public sealed class AreaContentCommandHandler : IAreaContentCommandHandler
    {
        /// <summary>
        /// Assigned only by Initialize; the privilege checks and the override dialog dereference
        /// it, so a call to either before Initialize throws a NullReferenceException.
        /// </summary>
        private IWorkspace m_workspace;

        /// <summary>
        /// Gets all the command handlers defined by this extension.
        /// </summary>
        public IList<ICommandHandler> CommandHandlers
        {
            get
            {
                // Each read builds a new list and new handler objects, pairing a command with its
                // evaluate and execute callbacks.
                return new List<ICommandHandler>
                {
                    new CommandHandler(WorkspaceCommands.CancelOverrideUnlockScheduleRecursive, OnCancelOverrideUnlockScheduleRecursiveCommandEvaluated, OnCancelOverrideUnlockScheduleRecursiveCommandExecuted),
                    new CommandHandler(WorkspaceCommands.OverrideUnlockScheduleRecursive, OnOverrideUnlockScheduleRecursiveCommandEvaluated, OnOverrideUnlockScheduleRecursiveCommandExecuted),
                };
            }
        }

        private void OnCancelOverrideUnlockScheduleRecursiveCommandEvaluated(IWorkspaceCommand workspaceCommand, EvaluateCommandEventArgs args)
        {
            // The result is marked handled whether or not the privilege is held, so the privilege
            // check alone decides whether the command is enabled.
            args.CanExecute = m_workspace.Privileges.HasPrivilege(Privilege.AutoUnlockOverride);
            args.Handled = true;
        }

        private void OnCancelOverrideUnlockScheduleRecursiveCommandExecuted(IWorkspaceCommand workspaceCommand, ExecuteCommandEventArgs args)
        {
            // The as-cast yields null for any parameter that is not an area; then nothing runs and
            // Handled is left unset.
            IBOArea area = args.Parameter as IBOArea;

            if (area != null)
            {
                if (AskConfirmation(EntityType.Area, area))
                {
                    // Passes null as the override value, whereas the override command passes the
                    // value chosen in the dialog.
                    area.OverrideDoorSchedule(null);
                }

                // Set even when the user declines the confirmation, unlike the override handler,
                // which leaves Handled unset on a decline.
                args.Handled = true;
            }
        }

        private void OnOverrideUnlockScheduleRecursiveCommandEvaluated(IWorkspaceCommand workspaceCommand, EvaluateCommandEventArgs args)
        {
            args.CanExecute = m_workspace.Privileges.HasPrivilege(Privilege.AutoUnlockOverride);
            args.Handled = true;
        }

        private void OnOverrideUnlockScheduleRecursiveCommandExecuted(IWorkspaceCommand workspaceCommand, ExecuteCommandEventArgs args)
        {
            IBOArea area = args.Parameter as IBOArea;

            // Confirmation comes before the dialog, so declining skips the dialog entirely and
            // leaves the command unhandled.
            if (area != null && AskConfirmation(EntityType.Area, area))
            {
                // The using block disposes the dialog on every path, including when it is
                // cancelled.
                using (var dialog = new OverrideScheduleDlg())
                {
                    dialog.Initialize(m_workspace);

                    // ShowDialog returns a nullable bool; GetValueOrDefault turns null into false,
                    // so only an explicit true applies the chosen action.
                    if (dialog.ShowDialog().GetValueOrDefault())
                    {
                        switch (dialog.DoorAction)
                        {
                            case OverrideDoorUserAction.UnlockSchedule:
                                area.OverrideDoorSchedule(dialog.DoorAutoUnlockOverride);

                                // The incident report is requested only after the override has
                                // been applied, and only when the system configuration demands it;
                                // the list holds just this area's guid.
                                if (m_workspace.Proxy.EntityManager.SystemConfiguration.ForceIncidentToOverrideDoor)
                                {
                                    DoorHelper.ForceUserToWriteIndicentReport(m_workspace, EventType.DoorUnlocked, new List<Guid> { area.EntityGuid });
                                }

                                break;

                            // This action makes no change to the area here.
                            case OverrideDoorUserAction.LockDown:
                                break;

                            case OverrideDoorUserAction.LockSchedule:
                                area.OverrideDoorSchedule(dialog.DoorAutoUnlockOverride);

                                if(m_workspace.Proxy.EntityManager.SystemConfiguration.ForceIncidentToOverrideDoor)
                                {
                                    DoorHelper.ForceUserToWriteIndicentReport(m_workspace, EventType.DoorLocked, new List<Guid> { area.EntityGuid });
                                }

                                break;

                            case OverrideDoorUserAction.NormalSchedule:
                                area.OverrideDoorSchedule(dialog.DoorAutoUnlockOverride);

                                if (m_workspace.Proxy.EntityManager.SystemConfiguration.ForceIncidentToOverrideDoor)
                                {
                                    DoorHelper.ForceUserToWriteIndicentReport(m_workspace, EventType.DoorUnlocked, new List<Guid> { area.EntityGuid });
                                }

                                break;
                        }
                    }
                }

                args.Handled = true;
            }
        }

        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
        }

        /// <summary>
        /// Looks up the plural, lower-case name of the entity type and formats it with the area
        /// name into the message. Returns true only when the user picks Yes; any other input,
        /// including closing the box, returns false.
        /// </summary>
        private static bool AskConfirmation(EntityType entityType, IBOArea area)
        {
            var entityName = TLanguage.GetString(GlobalTypes.GetEntityDefinition(entityType).PluralNameLowerCaseResourceID);

            var message = string.Format(TLanguage.GetString(6716), entityName, area.Name);

            EmoMessageBoxResult result = WorkspaceMessageBox.Show(
                TLanguage.GetString(220),
                message,
                TLanguage.GetString(6717),
                TLanguage.GetString(18),
                string.Empty,
                EmoMessageBoxImage.Information, EmoMessageBoxInput.Yes);

            return result.Input == EmoMessageBoxInput.Yes;
        }
    }
}
