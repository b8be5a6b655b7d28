namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Kinds of actions the platform routes to entities; Unknown marks no action chosen.</summary>
    public enum ActionType
    {
        Unknown = 0,
        DisplayEntityInSecurityDesk,
        PlaybackInSecurityDesk,
        SetReaderMode,
        SetThreatLevel,
        /// <summary>Clears the vehicles counted in a parking zone (045).</summary>
        ResetParkingZoneInventory,
        /// <summary>Marks in-violation sessions of a parking zone as enforced (045).</summary>
        EnforceInLotViolation,
        /// <summary>Tells the other workstations which tile of a monitoring page is selected and what it shows.</summary>
        UpdateCurrentTileContext,
        // Named by 054 (the video module).
        StopFileProtection,
        StartFileProtection,
        RunPattern,
        GoToPreset,
        DisplayOnAnalogMonitor,
        BlockUnblockVideo,
        /// <summary>Arms an intrusion area.</summary>
        IntrusionArm,
        IntrusionArmAction = IntrusionArm,
        IntrusionDisarm,
        /// <summary>Triggers an intrusion area's alarm.</summary>
        IntrusionTriggerAlert,
        TriggerIntrusionAlarm = IntrusionTriggerAlert,
        PostponeIntrusionAreaArming,
        IntrusionCancelPostponeArming,
        // 043's system status sends the bypass and unbypass by these numbers.
        IntrusionBypassInput = 98314,
        IntrusionUnbypassInput,
        /// <summary>Silences, or acknowledges, an intrusion area's alarm.</summary>
        IntrusionSilenceAlarm,
        IntrusionAcknowledgeAlarm,
        // The Access Manager's actions (037): doors, outputs, units and zones it carries out.
        AddCustomDevice,
        AntipassbackResetPeopleCount,
        ArmZone,
        CustomRequest,
        CustomTask,
        DisarmZone,
        DiscoverUnits,
        DoorForcedEventSystemBehavior,
        ModifyPeopleCount,
        ResetDevice,
        SendFirmwareUpgrades,
        SendUnitAction,
        SendUnitSynchronization,
        SetDoorMaintenanceMode,
        SetMainlockOrReaderSchedule,
        SilenceBuzzer,
        SoundBuzzer,
        TriggerDiscovery,
        TriggerOfflineSynchronization,
        TriggerOutput,
        UnlockDoorOnDoorOpening,
        UpdateCustomDevice,
        /// <summary>A role's notice on a unit enrolment a client asked for.</summary>
        AddUnitProgress,
        // Named by 039 (its action editors).
        AntiPassback,
        OpenDoor,
        // Named by 054.
        AnswerCameraList = 1000,
        ExecuteMacro,
        IdentifyUnit,
        MatrixCommand,
        RefreshRoleStatistics,
        RequestListeningCamera,
        RevokeCertificate,
        SubscribeToCurrentTileContext,
        TriggerAlarm,
        UnsubscribeToCurrentTileContext,
        UpdateCurrentTileContextOnServerAdmin,
        PtzCommand,
        /// <summary>An analog monitor's answer to a DisplayOnAnalogMonitor action.</summary>
        DisplayOnAnalogMonitorResponse,
        // Named by 039's unit enroller: the enrolment action (EnrollUnitAction) that 037 carries out.
        EnrollUnitAction = DiscoverUnits,
        // Named by 039's support log actions: the custom task (AccessManagerCustomTask) 037 runs by its contract.
        AccessManagerCustomTask = CustomTask,
        // Named by 039's action handlers: the antipassback exemption its action control configures (AntiPassback), the
        // people count reset 037 carries out, and the import (a distinct value: its number is not in the checkout).
        InitiateAntiPassbackExemption = AntiPassback,
        ResetPeopleCount = AntipassbackResetPeopleCount,
        Import = DisplayOnAnalogMonitorResponse + 1,
        // Named by 039's event tiles: forgives a cardholder's antipassback violation (the compiler's value).
        ForgiveAntipassback,
        // A camera's start and stop of recording, which 054 asks of the camera and the Directory hands on to its role.
        StartRecording,
        StopRecording,
    }
}
