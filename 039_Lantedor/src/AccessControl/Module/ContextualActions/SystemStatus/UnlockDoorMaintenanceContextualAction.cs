/*
 * Turns a maintenance forced-open (the ForceOpenDoor behavior) on or off for doors selected in the
 * door system-status list. CanExecute applies the same gate as the schedule-override action, but
 * with the MaintenanceMode privilege. Execute first runs one entity query for the resolved doors.
 * It then sorts them by whether the behavior is active and asks the user when the selection is
 * mixed. Next it either deactivates or activates the behavior and commits. An incident report
 * follows a successful activation when the system configuration asks for one. Execute returns
 * false on every path.
 */
using Lantedor.AccessControl.Module.Pages.SystemStatus.Providers;
using Lantedor.AccessControl.Windows.Controls.Doors;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Directory.Proxy.Helpers.ServerMessages;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Interfaces.SystemStatus;
using Lantedor.Platform.Routables;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;

namespace Lantedor.AccessControl.Module.ContextualActions.SystemStatus
{
    /// <summary>
    /// A contextual action of type Unlock Door
    /// </summary>
    [ContextualAction(400)]
    public sealed class UnlockDoorMaintenanceContextualAction : SystemStatusContextualAction
    {
        #region SystemStatusContextualAction Overrides

        /// <summary>
        /// Gets a unique id that identifies this contextual action
        /// </summary>
        public override Guid Id
        {
            get
            {
                return new Guid("{05323EEC-2A67-4F80-82D8-2CB5C1ED7E6D}");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnlockDoorMaintenanceContextualAction"/> class.
        /// </summary>
        public UnlockDoorMaintenanceContextualAction()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Lock);
            Name = TLanguage.GetString(UnifiedCultureId.UnlockDoorMaintenanceMenu);
        }

        /// <summary>
        /// Is execution allowed or not
        /// </summary>
        /// <param name="context">The contextual action context</param>
        /// <returns>True if allowed, false otherwise</returns>
        public override bool CanExecute(ISystemStatusContextualActionContext context)
        {
            // Workspace and Proxy are tested here because the loop below uses both. Any failed
            // condition disables the action.
            if (!ProviderIsOfType(context.Provider, typeof(DoorSystemStatusProvider)) ||
                Workspace == null ||
                context.SelectedEntities.Count <= 0 ||
                Proxy == null ||
                !Proxy.IsLoggedOn)
            {
                return false;
            }
            
            // Each selected id needs the MaintenanceMode privilege. An id that does not resolve to
            // a door is not rejected, and only a federated door blocks.
            foreach (Guid id in context.SelectedEntities)
            {
                var permission = Workspace.Privileges.HasPrivilege(id, Privilege.MaintenanceMode);
                if (!permission)
                {
                    return false;
                }

                var door = Proxy.GetSecureEntity<IBODoor>(id, context.Provider.UserToImpersonate);
                if (door != null && door.IsFederated)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Execute unlock action
        /// </summary>
        /// <param name="context">The contextual action context</param>
        /// <returns>True on success, false otherwise</returns>
        public override bool Execute(ISystemStatusContextualActionContext context)
        {
            if (Proxy != null && Proxy.IsLoggedOn)
            {
                var doorEntities = new List<Guid>();
                // The query collects the Overrides flag for each resolved door, and it runs once
                // before the behaviors are read below.
                var myQuery = new Sentinel.Common.DataSet.EntityQuery.EntityGuidQuery();
                foreach (var id in context.SelectedEntities)
                {
                    var door = Proxy.GetSecureEntity<IBODoor>(id, context.Provider.UserToImpersonate);
                    if (door != null)
                    {
                        doorEntities.Add(door.EntityGuid);
                        myQuery.AddQuery(door.EntityGuid, EntityType.Door, ValidFlags.Overrides);
                    }
                }
                Proxy.EntityManager.ExecuteEntityQuery(myQuery);

                IList<Guid> doorsToUnlock = new List<Guid>();
                IList<Guid> doorsToUndoUnlock = new List<Guid>();
                // Only doors resolved in the first pass are revisited here. A door whose
                // ForceOpenDoor behavior is active goes to the undo list, and every other door
                // goes to the unlock list.
                foreach (var guid in doorEntities)
                {
                    var door = Proxy.GetSecureEntity<IBODoor>(guid, context.Provider.UserToImpersonate);
                    if (door != null)
                    {
                        if (door.GetBehavior(BehaviorType.ForceOpenDoor).Active)
                            doorsToUndoUnlock.Add(guid);
                        else
                            doorsToUnlock.Add(guid);
                    }
                }

                // The question is asked only when some doors are already forced open and others
                // are not. Its detail text is empty.
                if (doorsToUndoUnlock.Count > 0 && doorsToUnlock.Count > 0)
                {
                    switch (Lantedor.Windows.Controls.EmoMessageBox.Show(TLanguage.GetString(UnifiedCultureId.OverrideSomeDoorText), string.Empty, TLanguage.GetString(UnifiedCultureId.OverrideSomeDoorQuestion),
                                                                            TLanguage.GetString(UnifiedCultureId.YesButton), TLanguage.GetString(UnifiedCultureId.OverrideSomeDoorButton), Lantedor.Windows.Controls.EmoMessageBoxImage.Question, Lantedor.Windows.Controls.EmoMessageBoxInput.Yes, null).Input)
                    {
                        case Lantedor.Windows.Controls.EmoMessageBoxInput.Yes:
                            {
                                // A Yes result returns before any behavior is changed.
                                return false;
                            }

                        case Lantedor.Windows.Controls.EmoMessageBoxInput.No:
                            {
                                // With No, the already forced-open doors are left open and only
                                // the others are unlocked.
                                doorsToUndoUnlock.Clear();
                                break;
                            }

                        case Lantedor.Windows.Controls.EmoMessageBoxInput.All:
                            {
                                // With All, only the undo happens, and the doors that are not
                                // forced open stay as they are.
                                doorsToUnlock.Clear();
                                break;
                            }

                        // Any other result keeps both lists filled. The undo branch then runs
                        // alone, because the branches below are exclusive.
                        default:
                            break;
                    }
                }

                // Undoing takes precedence over unlocking when both lists are non-empty.
                if (doorsToUndoUnlock.Count > 0)
                {
                    foreach (var guid in doorsToUndoUnlock)
                    {
                        var door = Proxy.GetSecureEntity<IBODoor>(guid, context.Provider.UserToImpersonate);
                        if (door != null)
                        {
                            // The behavior is read, its flag is cleared and it is passed back
                            // through UpdateBehavior. The single UpdateDS after the loop commits
                            // all doors together.
                            IBehavior behavior = door.GetBehavior(BehaviorType.ForceOpenDoor);
                            behavior.Active = false;
                            door.UpdateBehavior(behavior);
                        }
                    }

                    // No incident report is requested when a forced-open is undone.
                    Proxy.EntityManager.UpdateDS();
                }
                else if (doorsToUnlock.Count > 0)
                {
                    foreach (var guid in doorsToUnlock)
                    {
                        var door = Proxy.GetSecureEntity<IBODoor>(guid, context.Provider.UserToImpersonate);
                        if (door != null)
                        {
                            IBehavior behavior = door.GetBehavior(BehaviorType.ForceOpenDoor);
                            // The same read, flip and UpdateBehavior sequence is used here, but it
                            // sets the behavior to active.
                            behavior.Active = true;
                            door.UpdateBehavior(behavior);
                        }
                    }

                    // A successful commit may require an incident report of type ForcedUnlock for
                    // the unlocked doors. A failed commit rolls back the pending behavior changes.
                    if (Proxy.EntityManager.UpdateDS())
                    {
                        if (Proxy.EntityManager.SystemConfiguration.ForceIncidentToOverrideDoor)
                        {
                            DoorHelper.ForceUserToWriteIndicentReport(Workspace, EventType.ForcedUnlock, doorsToUnlock);
                        }
                    }
                    else
                    {
                        Proxy.EntityManager.Rollback();
                    }
                }
            }

            // Every path, including a completed unlock, returns false.
            return false;
        }

        #endregion
    }
}
