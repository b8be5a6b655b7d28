// Written from their callers in 049 (entity search and report filters).
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Kinds of access points (an AccessPoint entity's sub type in entity queries).</summary>
    public enum AccessPointType : byte
    {
        Unknown = 0,
        Door,
        Elevator,
        Floor,
        Reader,
        CardReader,
        BioReader,
        Rex,
        DoorRelease,
        DoorLock,
        DoorSensor,
        EntryDetectionSensor,
        Buzzer,
        PullStation,
        Input,
        // Named by 054.
        HID = 200,
        // Named by 039 (the output access point of a door on a peripheral-support unit).
        OutputPoint,
        // Named by 039.
        AccessPointTypeIO,
        CabinFloor,
        DoorPositionSensor,
        DoorSide,
        ElevatorPanel,
        Entry,
        Exit,
        InputReader,
        RequestToExit,
        RequestToTurnstile,
        SetPoint,
        UnlockIntrusionDetection,
        // Named by 039's door and elevator tabs, pointed at the members above: a door's lock and its sensor, an
        // elevator's floor (stop), a door's intercom buzzer, its request-to-exit and emergency push buttons.
        Lock = DoorLock,
        Sensor = DoorSensor,
        Stop = Floor,
        IntercomBuzzer = Buzzer,
        ExitPush = Rex,
        EmergencyPush = PullStation,
        // Named by 039 (an elevator floor's relay output, the first push button of a cabin): distinct members only,
        // the compiler's values.
        Strike = UnlockIntrusionDetection + 1,
        ElevatorPush1,
        // Named by 039's elevator and door contents (names only).
        ElevatorProxy = ElevatorPush1 + 1,
        ElevatorExit,
    }

    /// <summary>Kinds of archiver roles (an ArchiverRole entity's sub type in entity queries).</summary>
    public enum ArchiverType : byte
    {
        None = 0,
        /// <summary>The platform's own archiver.</summary>
        Lantedor,
    }

    /// <summary>Kinds of units.</summary>
    public enum UnitType
    {
        None = 0,
        AccessControlUnit,
        VideoUnit,
        /// <summary>An intrusion panel: the enroller's units and the extensions that drive them.</summary>
        IntrusionDetectionPanel,
        IntrusionDetectionMasterBoard = IntrusionDetectionPanel,
        // Named by 040 (the report tasks).
        Hardware,
        // Named by 054.
        Camera = 1000,
        Video,
        // Named by 039 (its unit page counts the discovered units of this kind); the compiler's value, no enroller here
        // lists a unit as New.
        New,
    }
}
