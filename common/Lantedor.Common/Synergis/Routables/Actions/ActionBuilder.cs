using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>Builds the default action of an action type, before its settings are configured.</summary>
    public static class ActionBuilder
    {
        /// <summary>A new action of the type with no recipient; null for Unknown.</summary>
        public static Action Build(ActionType actionType)
        {
            if (actionType == ActionType.Unknown)
            {
                return null;
            }

            if (actionType == ActionType.UpdateCurrentTileContext || actionType == ActionType.UpdateCurrentTileContextOnServerAdmin)
            {
                return new Application.UpdateCurrentTileContextAction { ActionType = actionType };
            }

            if (actionType == ActionType.AnswerCameraList)
            {
                return new Application.AnswerCameraListAction { ActionType = actionType };
            }

            if (actionType == ActionType.MatrixCommand)
            {
                return new Lantedor.Epsilon.Common.Interfaces.Routables.MatrixCommandAction { ActionType = actionType };
            }

            // A task the Access Manager runs by its contract (039's support log actions build it by type).
            if (actionType == ActionType.CustomTask)
            {
                return new AccessManager.AccessManagerCustomTask();
            }

            // The enrolment a client asks a role for (039's enroller builds it by type).
            if (actionType == ActionType.DiscoverUnits)
            {
                return new Unit.EnrollUnitAction();
            }

            if (actionType == ActionType.AddUnitProgress)
            {
                return new Unit.AddUnitProgressAction { ActionType = actionType };
            }

            if (actionType == ActionType.TriggerIntrusionAlarm)
            {
                return new TriggerIntrusionAlarmAction();
            }

            // The arm action carries an arming of the intrusion library, which stands above this one: made by its name.
            if (actionType == ActionType.IntrusionArm)
            {
                var type = System.Type.GetType("Lantedor.Synergis.Routables.Actions.ArmIntrusionAreaAction, Lantedor.IntrusionDetection.Common");
                if (type != null)
                {
                    return (Action)System.Activator.CreateInstance(type);
                }
            }

            // The video protection and blocking actions 054's action controls configure.
            if (actionType == ActionType.StartFileProtection)
            {
                return new StartFileProtectionAction { ActionType = actionType };
            }

            if (actionType == ActionType.StopFileProtection)
            {
                return new StopFileProtectionAction { ActionType = actionType };
            }

            if (actionType == ActionType.RevokeCertificate)
            {
                return new RevokeCertificateAction { ActionType = actionType };
            }

            if (actionType == ActionType.BlockUnblockVideo)
            {
                return new VideoManagement.BlockUnblockVideoAction { ActionType = actionType };
            }

            // The output behavior to trigger an output with is its entity (037 reads it as a GuidAction).
            if (actionType == ActionType.TriggerOutput)
            {
                return new GuidAction { ActionType = actionType };
            }

            if (actionType == ActionType.RefreshRoleStatistics)
            {
                return new RefreshRoleStatisticsAction { ActionType = actionType };
            }

            // The actions 054's CCTV keyboard sends.
            if (actionType == ActionType.PtzCommand)
            {
                return new PtzCommandAction { ActionType = actionType };
            }

            if (actionType == ActionType.TriggerAlarm)
            {
                return new TriggerAlarmAction { ActionType = actionType };
            }

            if (actionType == ActionType.ExecuteMacro)
            {
                return new ExecuteMacroAction { ActionType = actionType };
            }

            if (actionType == ActionType.SubscribeToCurrentTileContext)
            {
                return new Application.SubscribeToCurrentTileContextAction { ActionType = actionType };
            }

            if (actionType == ActionType.UnsubscribeToCurrentTileContext)
            {
                return new Application.UnsubscribeToCurrentTileContextAction { ActionType = actionType };
            }

            return new ConfigurableAction { ActionType = actionType };
        }

        /// <summary>A new action of the class, of the given type, with no recipient.</summary>
        public static T Build<T>(ActionType actionType) where T : Action, new()
        {
            return new T { ActionType = actionType };
        }

        /// <summary>An action known only by its type, its settings still to be made.</summary>
        private sealed class ConfigurableAction : Action
        {
        }
    }
}
