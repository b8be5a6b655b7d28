/*
 * Toggles auto-unlock schedule overrides on doors selected in the door system-status list. Doors
 * that already carry an override have it cleared. The other doors get a new override chosen in a
 * dialog. CanExecute requires the door provider, a logged-on proxy, a non-empty selection, the
 * AutoUnlockOverride privilege on every selected entity and no federated door. Execute sorts the
 * selection into reset and override lists and asks the user when both are non-empty. It then
 * applies either the resets or the overrides, never both in one run, and commits them with
 * UpdateDS. Execute returns false on every path.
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
using System.Text;

namespace Lantedor.AccessControl.Module.ContextualActions.SystemStatus
{
    /// <summary>
    /// A contextual action of type OverrideSchedule
    /// </summary>
    [ContextualAction(300)]
    public sealed class OverrideScheduleContextualAction : SystemStatusContextualAction
    {
        #region SystemStatusContextualAction Overrides

        /// <summary>
        /// Gets a unique id that identifies this contextual action
        /// </summary>
        public override Guid Id
        {
            get
            {
                // The same literal is parsed on each get, so the id is stable.
                return new Guid("{6757CA2E-7047-46A4-800C-97CC8EAE5F5E}");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverrideScheduleContextualAction"/> class.
        /// </summary>
        public OverrideScheduleContextualAction()
        {
            // Icon and name are fixed at construction and are not recomputed per context.
            Icon = ImageProvider.GetImageSource(Images.SmallImage.ScheduleHand);
            Name = TLanguage.GetString(UnifiedCultureId.OverrideScheduleMenuItem);
        }

        /// <summary>
        /// Is execution allowed or not
        /// </summary>
        /// <param name="context">The contextual action context</param>
        /// <returns>True if allowed, false otherwise</returns>
        public override bool CanExecute(ISystemStatusContextualActionContext context)
        {
            // Workspace and Proxy are checked here because the loop below dereferences both. The
            // || short-circuits, so later conditions are skipped once one fails.
            if (!ProviderIsOfType(context.Provider, typeof(DoorSystemStatusProvider)) ||
                Workspace == null ||
                context.SelectedEntities.Count <= 0 ||
                Proxy == null ||
                !Proxy.IsLoggedOn)
            {
                return false;
            }

            // Every selected entity must pass. A single failure disables the action for the whole
            // selection.
            foreach (Guid id in context.SelectedEntities)
            {
                var hasPrivilege = Workspace.Privileges.HasPrivilege(id, Privilege.AutoUnlockOverride);
                if (!hasPrivilege)
                {
                    return false;
                }

                // An id that does not resolve to a door is not rejected here. Only a federated
                // door blocks the action.
                var door = Proxy.GetSecureEntity<IBODoor>(id, context.Provider.UserToImpersonate);
                if (door != null && door.IsFederated)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Execute overide schedule action
        /// </summary>
        /// <param name="context">The contextual action context</param>
        /// <returns>True on success, false otherwise</returns>
        public override bool Execute(ISystemStatusContextualActionContext context)
        {
            if (Proxy != null && Proxy.IsLoggedOn)
            {
                // Ids that do not resolve to doors fall into neither list and are dropped.
                var doorsToOverride = new List<Guid>();
                var doorsToReset = new List<Guid>();
                foreach (var guid in context.SelectedEntities)
                {
                    var door = Proxy.GetSecureEntity<IBODoor>(guid, context.Provider.UserToImpersonate);
                    if (door != null)
                    {
                        // A non-null AutoUnlockOverride marks a door as already overridden, so it
                        // goes to the reset list.
                        if (door.AutoUnlockOverride != null)
                        {
                            doorsToReset.Add(guid);
                        }
                        else
                        {
                            doorsToOverride.Add(guid);
                        }
                    }
                }

                // The question is asked only for a mixed selection. A uniform selection goes
                // straight to its branch below.
                if (doorsToReset.Count > 0 && doorsToOverride.Count > 0)
                {
                    // The names of the doors to reset are built one per line with a "- " prefix.
                    // For doors A and B this gives a line break, "- A", a line break, "- B", which
                    // is inserted into the question text.
                    var myDoors = new StringBuilder();
                    foreach (var id in doorsToReset)
                    {
                        var door = Proxy.GetSecureEntity<IBODoor>(id, context.Provider.UserToImpersonate);
                        if (door != null)
                        {
                            myDoors.AppendLine();
                            myDoors.AppendFormat("- {0}", door.Name);
                        }
                    }

                    switch (Lantedor.Windows.Controls.EmoMessageBox.Show(TLanguage.GetString(UnifiedCultureId.ResetSomeOverriddenAutoUnlockDoorText), String.Format(TLanguage.GetString(UnifiedCultureId.ResetSomeOverriddenAutoUnlockDoorQuestion), myDoors), TLanguage.GetString(UnifiedCultureId.ResetAutoUnlockDoorTitle),
                                                                            TLanguage.GetString(UnifiedCultureId.YesButton), TLanguage.GetString(UnifiedCultureId.ResetAutoUnlockDoorButton), Lantedor.Windows.Controls.EmoMessageBoxImage.Question, Lantedor.Windows.Controls.EmoMessageBoxInput.Yes, null).Input)
                    {
                        // A Yes result returns before any door is modified.
                        case Lantedor.Windows.Controls.EmoMessageBoxInput.Yes:
                            {
                                return false;
                            }

                        case Lantedor.Windows.Controls.EmoMessageBoxInput.No:
                            {
                                // With No, the already-overridden doors join the override list, so
                                // they receive the new override in place of their current one.
                                doorsToOverride.AddRange(doorsToReset);
                                doorsToReset.Clear();
                                break;
                            }

                        case Lantedor.Windows.Controls.EmoMessageBoxInput.All:
                            {
                                // With All, only the resets happen, and the doors without an
                                // override are left as they are.
                                doorsToOverride.Clear();
                                break;
                            }

                        // Any other result keeps both lists filled. The reset branch below then
                        // runs and the override doors are skipped, because the branches are
                        // exclusive.
                        default:
                            break;
                    }
                    
                }

                // Resets take precedence over new overrides when both lists are non-empty.
                if (doorsToReset.Count > 0)
                {
                    foreach (var id in doorsToReset)
                    {
                        var door = Proxy.GetSecureEntity<IBODoor>(id, context.Provider.UserToImpersonate);
                        if (door != null)
                        {
                            // Each door is fetched again by guid and its override is set to null.
                            // The single UpdateDS after the loop commits all of them together.
                            door.AutoUnlockOverride = null;
                        }
                    }

                    Proxy.EntityManager.UpdateDS();
                }
                else if (doorsToOverride.Count > 0)
                {
                    // The dialog is disposed when the using block ends, whatever the outcome.
                    using (var myDlg = new OverrideScheduleDlg())
                    {
                        myDlg.Initialize(this.Workspace);
                        // ShowDialog returns a nullable bool. Both null and false count as a
                        // cancel, and nothing is changed.
                        if (myDlg.ShowDialog().GetValueOrDefault(false))
                        {
                            var myOverride = myDlg.DoorAutoUnlockOverride;
                            // If the dialog yields no override, no door is changed, but the commit
                            // below still runs.
                            if (myOverride != null)
                            {
                                foreach (var door in doorsToOverride)
                                {
                                    var myDoor = Proxy.GetSecureEntity<IBODoor>(door, context.Provider.UserToImpersonate);
                                    if (myDoor != null)
                                    {
                                        // The dialog's override value is assigned to each door in
                                        // the list.
                                        myDoor.AutoUnlockOverride = myOverride;
                                    }
                                }
                            }

                            // The incident report is required only after a successful commit, and
                            // only when the system configuration asks for it.
                            if (Proxy.EntityManager.UpdateDS())
                            {
                                if (Proxy.EntityManager.SystemConfiguration.ForceIncidentToOverrideDoor)
                                {
                                    // The incident event type follows the dialog choice: a
                                    // permanent open maps to ManuallySetToNormal, anything else
                                    // to ManuallySetToSecured.
                                    DoorHelper.ForceUserToWriteIndicentReport(Workspace, myDlg.DoorAction == OverrideDoorUserAction.OpenDoorPermanently ? EventType.ManuallySetToNormal : EventType.ManuallySetToSecured, doorsToOverride);
                                }
                            }
                            else
                            {
                                // A failed commit rolls back the pending override assignments in
                                // the entity manager.
                                Proxy.EntityManager.Rollback();
                            }
                        }
                    }
                }
            }

            // Success, cancellation and a logged-off proxy all reach this same false return.
            return false;
        }

        #endregion
    }
}
