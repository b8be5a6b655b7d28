using Lantedor.Directory.Proxy.BO;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.IntrusionDetection.Common;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.IntrusionDetection.DataModel.Entities;
using Lantedor.Platform.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;

namespace Lantedor.Epsilon.ModuleIntrusionDetection
{
    /// <summary>
    /// Contains static functions to validate user actions on intrusion areas.
    /// </summary>
    static class IntrusionValidation
    {
        /// <summary>
        /// Filters a list of armings to a sub-list containing armings that are appropriate for the intrusion area's
        /// current state and capabilities.
        /// </summary>
        /// <param name="workspace">The workspace. Cannot be null.</param>
        /// <param name="intrusionArea">The intrusion area. Cannot be null.</param>
        /// <param name="armings">The list of armings. Cannot be null.</param>
        /// <returns>The properly arm-able arming states.</returns>
        public static IList<ArmingData> FilterInvalidArmings(IWorkspace workspace, Guid intrusionArea, IList<ArmingData> armings)
        {
            // Guid.Empty selects the workspace's own privileges and entity manager instead of
            // impersonating another user.
            return FilterInvalidArmings(workspace, intrusionArea, armings, Guid.Empty);
        }

        /// <summary>
        /// Filters a list of armings to a sub-list containing armings that are appropriate for the given intrusion area's
        /// current state and capabilities.
        /// </summary>
        /// <param name="workspace">The workspace. Cannot be null.</param>
        /// <param name="intrusionArea">The intrusion area. Cannot be null.</param>
        /// <param name="armings">The list of armings. Cannot be null.</param>
        /// <param name="userToImpersonate">
        /// The user to impersonate. If Guid.Empty, this uses the workspace's privilege system (equal to <see cref="Guid.Empty"/>)
        /// to check privileges. Otherwise, permissions are impersonated on the server.
        /// </param>
        /// <returns>The properly arm-able arming states.</returns>
        public static IList<ArmingData> FilterInvalidArmings(IWorkspace workspace, Guid intrusionArea, IList<ArmingData> armings, Guid userToImpersonate)
        {
            // Phase 1: Get the basic data that's necessary to process the remaining set of armings.
            if (!CanArmPhase1(workspace, intrusionArea, userToImpersonate, out ArmingState armingState, out IntrusionAlarmState alarmState, out IntrusionAreaCapabilities caps))
                return new ArmingData[0];

            // Phase 2: Filter out the armings.
            // A) Get problematic inputs.
            var hasProblematicInputs = GetProblematicArmingInputs(workspace.Proxy, intrusionArea).Any();

            // B) Filter out the armings.
            return armings.Where(a => CanArmPhase2(armingState, alarmState, caps, hasProblematicInputs, a)).ToList();
        }

        /// <summary>
        /// Lists the armings the current user is capable of triggering on a given intrusion area. This does
        /// not take into account <em>current</em> arming state, only what the area is <em>capable</em> of.
        /// </summary>
        /// <param name="workspace">The workspace. Cannot be null.</param>
        /// <param name="intrusionArea">The intrusion area. Cannot be null.</param>
        /// <returns>The subset arming types the intrusion area is allowed to arm itself to.</returns>
        public static IList<ArmingData> ValidArmingsFromCapabilities(IWorkspace workspace, Guid intrusionArea)
        {
            // The area is always read from the workspace's entity manager. No impersonation
            // overload exists here.
            var area = workspace.Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionArea);
            // An unknown area yields an empty list, not null, so callers can enumerate the result
            // directly.
            if (area is null)
                return new ArmingData[0];

            // A) The user must have the privilege.
            if (!workspace.Privileges.HasPrivilege(intrusionArea, Privilege.ArmDisarmIntrusionArea))
                return new ArmingData[0];

            // B) The appropriate capabilities must be present.
            var caps = area.Capabilities;
            // Only capabilities are checked here, not the current arming or alarm state. The order
            // of ArmingData.OrderedArmings is kept in the result.
            return ArmingData.OrderedArmings.Where(a => a.ValidateAgainst(caps, out _)).ToList();
        }

        /// <summary>
        /// Determines whether the given intrusion input is possible to overwrite the bypass state with the given workspace.
        /// </summary>
        /// <param name="workspace">The current workspace. Cannot be null.</param>
        /// <param name="input">The input to check. Cannot be null.</param>
        /// <returns>Whether overwriting the bypass state is a valid operation.</returns>
        public static bool CanChangeInputBypass(IWorkspace workspace, Guid input)
        {
            // The input must be able to bypass itself.
            var inputDevice = workspace.Proxy.EntityManager.GetEntity<TBOIntrusionUnitInput>(input);
            // An input that the entity manager cannot resolve is treated as not bypassable.
            if (inputDevice is null)
                return false;
            // The capability is checked before the privilege, so an input without CanBypass
            // returns false whatever the user's rights.
            if (!inputDevice.Capabilities.HasFlag(IntrusionInputCapabilities.CanBypass))
                return false;

            // The user must have privileges to modify intrusion units.
            return workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ModifyIntrusionUnits);
        }

        /// <summary>
        /// Determines whether the intrusion area can be disarmed.
        /// </summary>
        /// <param name="workspace">The workspace. Cannot be null.</param>
        /// <param name="intrusionArea">The intrusion area. Cannot be null.</param>
        /// <returns>Whether the intrusion area can be disarmed.</returns>
        public static bool CanDisarmIntrusionArea(IWorkspace workspace, Guid intrusionArea)
        {
            return CanDisarmIntrusionArea(workspace, intrusionArea, Guid.Empty);
        }

        /// <summary>
        /// Determines whether the intrusion area can be disarmed.
        /// </summary>
        /// <param name="workspace">The workspace. Cannot be null.</param>
        /// <param name="intrusionArea">The intrusion area. Cannot be null.</param>
        /// <param name="userToImpersonate">
        /// The user to impersonate. If Guid.Empty, the area is read from the workspace's entity manager.
        /// Otherwise, the area is read from the server on behalf of that user.
        /// </param>
        /// <returns>Whether the intrusion area can be disarmed.</returns>
        public static bool CanDisarmIntrusionArea(IWorkspace workspace, Guid intrusionArea, Guid userToImpersonate)
        {
            // With Guid.Empty the area comes from the local entity manager. Otherwise it is
            // fetched from the server on behalf of the impersonated user, and may come back null
            // if that user cannot see it.
            IBOIntrusionArea area;

            if (userToImpersonate == Guid.Empty)
            {
                area = workspace.Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionArea);
            }
            else
            {
                area = workspace.Proxy.GetSecureEntity<IBOIntrusionArea>(intrusionArea, userToImpersonate);
            }

            if (area is null)
                return false;

            // This privilege check goes through the workspace's privileges for Guid.Empty, and
            // the server's check for the impersonated user otherwise.
            if (userToImpersonate == Guid.Empty)
            {
                if (!workspace.Privileges.HasPrivilege(intrusionArea, Privilege.ArmDisarmIntrusionArea))
                    return false;
            }
            else
            {
                if (!(workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ArmDisarmIntrusionArea, userToImpersonate, intrusionArea)))
                    return false;
            }

            var caps = area.Capabilities;
            if (!caps.HasFlag(IntrusionAreaCapabilities.IdsDisarm))
                return false;

            // A stopped area is never disarmable, whatever its arming state.
            if (!area.Running)
                return false;

            // We want to allow to disarm if it's not disarmed OR if it has an alarm that can't be acked.
            var arming = area.ArmingState;
            var hasAlarm = area.AlarmState.HasAlarm();

            // Armed or PartiallyArmed gives true. Disarmed with an alarm and no CanAcknowledge
            // gives true, because disarming is then the only way to clear it. Disarmed with an
            // alarm and CanAcknowledge gives false, since acknowledging is offered instead.
            // Disarmed with no alarm gives false.
            return arming is not (ArmingState.DisarmedNotReady or ArmingState.Disarmed) || (hasAlarm && !caps.HasFlag(IntrusionAreaCapabilities.CanAcknowledge));
        }

        /// <summary>
        /// Determines whether the intrusion area can be tripped.
        /// </summary>
        /// <param name="workspace">The workspace. Cannot be null.</param>
        /// <param name="intrusionArea">The intrusion area. Cannot be null.</param>
        /// <returns>Whether the intrusion area can be tripped.</returns>
        public static bool CanTriggerIntrusionAlarm(IWorkspace workspace, Guid intrusionArea)
        {
            return CanTriggerIntrusionAlarm(workspace, intrusionArea, Guid.Empty);
        }

        /// <summary>
        /// Determines whether the intrusion area can be tripped.
        /// </summary>
        /// <param name="workspace">The workspace. Cannot be null.</param>
        /// <param name="intrusionArea">The intrusion area. Cannot be null.</param>
        /// <param name="userToImpersonate">
        /// The user to impersonate. If Guid.Empty, this uses the workspace's privilege system (equal to <see cref="Guid.Empty"/>)
        /// to check privileges. Otherwise, permissions are impersonated on the server.
        /// </param>
        /// <returns>Whether the intrusion area can be tripped.</returns>
        public static bool CanTriggerIntrusionAlarm(IWorkspace workspace, Guid intrusionArea, Guid userToImpersonate)
        {
            IBOIntrusionArea area;

            if (userToImpersonate == Guid.Empty)
            {
                area = workspace.Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionArea);
            }
            else
            {
                area = workspace.Proxy.GetSecureEntity<IBOIntrusionArea>(intrusionArea, userToImpersonate);
            }

            if (area is null)
                return false;

            // The privilege check follows the same path used to load the area: workspace
            // privileges for Guid.Empty, the server's check for the impersonated user otherwise.
            if (userToImpersonate == Guid.Empty)
            {
                if (!workspace.Privileges.HasPrivilege(intrusionArea, Privilege.TriggerIntrusionAlarm))
                    return false;
            }
            else
            {
                if (!(workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.TriggerIntrusionAlarm, userToImpersonate, intrusionArea)))
                    return false;
            }

            if (!area.Capabilities.HasFlag(IntrusionAreaCapabilities.CanBeTripped))
                return false;

            if (!area.Running)
                return false;
            
            // Only InAlarm blocks tripping. A silenced area or one with no alarm can still be
            // tripped.
            return area.AlarmState != IntrusionAlarmState.InAlarm;
        }

        /// <summary>
        /// Decides one arming from values already gathered by CanArmPhase1. It reads no entities,
        /// so it can be applied to every candidate in a list.
        /// </summary>
        [Pure]
        static bool CanArmPhase2(ArmingState armingState, 
            IntrusionAlarmState alarmState, IntrusionAreaCapabilities caps, bool hasProblematicInputs, ArmingData armingData)
        {
            // A) Check capabilities.
            if (!armingData.ValidateAgainst(caps, out _))
                return false;

            // B) Reject based on arming state.
            // You can't do regular arming while in alarm, when not ready to arm,
            // or if something is open anyways.
            var inAlarm = alarmState.HasAlarm() || 
                            armingState == ArmingState.DisarmedNotReady ||
                            (hasProblematicInputs && armingState != ArmingState.Disarmed);

            // Regular armings are only valid outside of alarm; the other armings only while in alarm.
            var isInRegularArm = armingData.Type == ArmingData.ArmType.Normal;
            // A regular arming passes only when the area counts as not in alarm. Every other type
            // passes only when it does. Example: in alarm with a Normal arming is rejected, and no
            // alarm with a non-Normal arming is rejected. Open inputs on a plain Disarmed area do
            // not count as alarm, so regular arming is still offered there.
            if (inAlarm == isInRegularArm)
                return false;

            // C) Reject based on arming state AND capabilities.
            // You can't arm to the scope you're already armed in.
            // Switching from the other armed scope requires the forced bypass flag.
            if (armingData.Scope == ArmingData.ArmScope.Away)
            {
                // Away is refused when already Armed. From PartiallyArmed it needs
                // AllowForcedBypass. Example: Disarmed gives true, and PartiallyArmed without the
                // flag gives false.
                return armingState != ArmingState.Armed &&
                    (armingState != ArmingState.PartiallyArmed || caps.HasFlag(IntrusionAreaCapabilities.AllowForcedBypass));
            }
            else
            {
                // Mirror of the Away rule: refused when already PartiallyArmed, and switching from
                // Armed needs AllowForcedBypass.
                return armingState != ArmingState.PartiallyArmed &&
                    (armingState != ArmingState.Armed || caps.HasFlag(IntrusionAreaCapabilities.AllowForcedBypass));
            }
        }

        /// <summary>
        /// Loads the area's state, alarm and capabilities, and checks that the area runs and that
        /// the user may arm or disarm it. On false the out values keep the defaults below.
        /// </summary>
        [Pure]
        static bool CanArmPhase1(IWorkspace workspace, Guid intrusionArea, Guid userToImpersonate, 
            out ArmingState armingState, out IntrusionAlarmState alarmState, out IntrusionAreaCapabilities caps)
        {
            // Out parameters must be assigned on every return path. These defaults are what
            // callers see when this returns false.
            armingState = ArmingState.Unknown;
            alarmState = IntrusionAlarmState.NoAlarm;
            caps = IntrusionAreaCapabilities.None;
            
            // Get the state of the area.
            IBOIntrusionArea area;

            if (userToImpersonate == Guid.Empty)
            {
                area = workspace.Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionArea);
            }
            else
            {
                area = workspace.Proxy.GetSecureEntity<IBOIntrusionArea>(intrusionArea, userToImpersonate);
            }

            // A missing or stopped area cannot be armed in any mode.
            if (area is null || !area.Running)
                return false;

            // Check the privilege for the impersonated user if necessary.
            if (userToImpersonate == Guid.Empty)
            {
                if (!workspace.Privileges.HasPrivilege(intrusionArea, Privilege.ArmDisarmIntrusionArea))
                    return false;
            }
            else
            {
                if (!(workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ArmDisarmIntrusionArea, userToImpersonate, intrusionArea)))
                    return false;
            }

            // Get the return values.
            armingState = area.ArmingState;
            alarmState = area.AlarmState;
            caps = area.Capabilities;
            return true;
        }

        /// <summary>
        /// Determines whether the intrusion area can be armed in a given mode.
        /// </summary>
        /// <param name="workspace">The workspace. Cannot be null.</param>
        /// <param name="intrusionArea">The intrusion area. Cannot be null.</param>
        /// <param name="armingData">The arming options.</param>
        /// <returns>Whether the intrusion area can be armed.</returns>
        public static bool CanArmIntrusionArea(IWorkspace workspace, Guid intrusionArea, ArmingData armingData)
        {
            // Guid.Empty means the workspace's own privileges are used rather than impersonation.
            return CanArmIntrusionArea(workspace, intrusionArea, armingData, Guid.Empty);
        }

        /// <summary>
        /// Determines whether the intrusion area can be armed in a given mode.
        /// </summary>
        /// <param name="workspace">The workspace. Cannot be null.</param>
        /// <param name="intrusionArea">The intrusion area. Cannot be null.</param>
        /// <param name="armingData">The arming options.</param>
        /// <param name="userToImpersonate">The user impersonate when checking privileges, or <see cref="Guid.Empty"/>
        /// to use the workspace's impersonation system.</param>
        /// <returns>Whether the intrusion area can be armed.</returns>
        [Pure]
        public static bool CanArmIntrusionArea(IWorkspace workspace, Guid intrusionArea, ArmingData armingData, Guid userToImpersonate)
        {
            // Phase 1: Get the basic data that's necessary to validate the predicate
            if (!CanArmPhase1(workspace, intrusionArea, userToImpersonate, out ArmingState armingState, out IntrusionAlarmState alarmState, out IntrusionAreaCapabilities caps))
                return false;

            // Phase 2: Get the inputs.
            var inputs = GetProblematicArmingInputs(workspace.Proxy, intrusionArea);

            // Done with the inputs; evaluate the predicate.
            return CanArmPhase2(armingState, alarmState, caps, inputs.Any(), armingData);
        }

        /// <summary>
        /// Inputs count as problematic when they are not in normal state and not force-bypassed.
        /// Inputs the entity manager cannot resolve are skipped. The area is always read from the
        /// local entity manager and dereferenced directly. The query is lazy, and callers only use
        /// Any(), which stops at the first match.
        /// </summary>
        [Pure]
        private static IEnumerable<IBOIntrusionInputDevice> GetProblematicArmingInputs(IDatastoreProxy proxy, Guid intrusionArea)
        {
            return proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionArea).Inputs.Select(i => proxy.EntityManager.GetEntity<IBOIntrusionInputDevice>(i))
                .Where(o => o is object && o.InputState.IsNotInNormalState() && o.BypassedState != BypassedState.BypassForced);
        }

        /// <summary>
        /// Determines whether the intrusion area's current alarm can be silenced.
        /// </summary>
        /// <param name="workspace">The workspace. Cannot be null.</param>
        /// <param name="intrusionArea">The intrusion area. Cannot be null.</param>
        /// <returns>Whether the intrusion area can have its alarm silenced</returns>
        public static bool CanSilenceIntrusionAreaAlarm(IWorkspace workspace, Guid intrusionArea)
        {
            // Only existence, privilege, capability and running are checked. Current alarm state
            // is not consulted.
            var area = workspace.Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionArea);
            if (area is null)
                return false;

            if (!workspace.Privileges.HasPrivilege(intrusionArea, Privilege.SilenceIntrusionAlarm))
                return false;

            if (!area.Capabilities.HasFlag(IntrusionAreaCapabilities.CanBeSilenced))
                return false;

            if (!area.Running)
                return false;
            
            return true;
        }

        /// <summary>
        /// Determines whether the intrusion area's current alarm can be acknowledged.
        /// </summary>
        /// <param name="workspace">The workspace. Cannot be null.</param>
        /// <param name="intrusionArea">The intrusion area. Cannot be null.</param>
        /// <returns>Whether the intrusion area can have its current alarm acknowledged.</returns>
        public static bool CanAcknowledgeIntrusionAreaAlarm(IWorkspace workspace, Guid intrusionArea)
        {
            var area = workspace.Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionArea);
            if (area is null)
                return false;

            if (!workspace.Privileges.HasPrivilege(intrusionArea, Privilege.AckIntrusionAlarm))
                return false;

            if (!area.Capabilities.HasFlag(IntrusionAreaCapabilities.CanAcknowledge))
                return false;

            if (!area.Running)
                return false;

            // Acknowledging is allowed in InAlarm, Silenced or NoAlarm. Any other alarm state is
            // rejected.
            var alarm = area.AlarmState;
            return alarm == IntrusionAlarmState.InAlarm || alarm == IntrusionAlarmState.Silenced ||
                alarm == IntrusionAlarmState.NoAlarm;
        }
    }
}
