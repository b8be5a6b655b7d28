// Written from their callers in 049 (entity search, report filters, configuration pages).
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>How a searched text is matched against entity names and descriptions.</summary>
    public enum StringSearchMode
    {
        BeginsWith = 0,
        Contains,
        Exact,
        // Named by 039 (its entity browser's search), pointed at the member above.
        Substring = Contains,
    }

    /// <summary>The kind of system a role brings its entities from; a role's sub type in entity queries.</summary>
    public enum ExternalSystemType : byte
    {
        None = 0,
        AccessManager,
        ActiveDirectory,
        Archiver,
        AuxiliaryArchiver,
        HealthMonitoring,
        IncidentManagement,
        IntrusionDetectionSystem,
        LicensePlateManagement,
        MapManagement,
        OmnicastFederation,
        Plugin,
        SecurityCenterFederation,
        SharingManager,
        StreamManagement,
        WebSdk,
        ZoneManager,
        /// <summary>The platform itself (an entity a role of the platform owns).</summary>
        SynergisSoftware,
        WebServerApplication,
        // Named by 037: the platform (owner of shared units) and the Access Manager roles' own kind.
        XmlAccessManager,
        Synergis = SynergisSoftware,
        // Named by 054.
        DVR = 200,
        Federation,
        FederationBinding,
        Hid,
        IpCamerasManagerFailover,
        Lantedor,
        LantedorSynergis,
        LantedorVideoSurveillance,
        MediaOptimizerFailover,
        PSIM,
        SharedGatewayArchiver,
        SharedGatewayArchiverFailover,
        SharedRecorderArchiver,
        SharedRecorderArchiverFailover,
        StreamingArchiver,
        StreamingPlayback,
        Teleo,
        VideoSurveillanceRoutingBridge,
        unit,
        // Named by 043: the platform (its own name there), and the owner recorded on an area added by hand.
        SynPath,
        // Named by 039 (a door a plugin owns), pointed at the plugin kind above.
        GenericPlugin = Plugin,
        // Named by 039 (after the plugin alias above: numbered on from the last member, not from the plugin kind).
        Alpha = SynPath + 1,
        AutomaticControl,
        HIDVertX,
        Softwire,
        SynergisIPVA,
        Universal,
        VertXBadging,
        // Named by 039's area page (an area federated from another system), pointed at the federation kind above.
        Security = SecurityCenterFederation,
        // Named by 039's door, elevator, badge and cardholder group tabs (the kinds of system whose synchronized
        // entities they still show or keep read-only): distinct members only, the compiler's values.
        Local = VertXBadging + 1,
        Acm,
        Directory,
        Interlock,
        Synper,
        GenericSynchronized,
        AccessControl,
        // Named by 039's contents and drill-downs: names only (their numbers are not in the checkout).
        Vsdk,
        VISOnIP,
        // Named by 039's contents: Omnicast is the name one file gives to the federation of that kind.
        Omnicast = OmnicastFederation,
        // Named by 039's credentials tab (an owner whose credentials it may still take): a distinct member, numbered on.
        LenelOnGuardOsdp = VISOnIP + 1,
    }

    /// <summary>Kinds of devices of a unit.</summary>
    public enum DeviceType
    {
        None = 0,
        IntrusionInput,
        IntrusionOutput,
        /// <summary>An intrusion input that reports a sensor (detector).</summary>
        IntrusionSensor,
        // Named by 037 (the devices of an access-control unit) and 040 (the report tasks).
        Input,
        Output,
        Reader,
        // Named by 054 (numbered past the block above; below 256, as the device's sub type is a byte that 039's zone
        // pages and 040's filters give as (byte)DeviceType).
        AudioDecoder = 100,
        AudioEncoder,
        Camera,
        InputUnit,
        Loop,
        Serial,
        VideoEncoder,
        VideoInput,
        VideoOutput,
        // Named by 039.
        DiscretePointLockControl,
        Door,
        DoorController,
        ElevatorRelay,
        General,
        InterfaceInput,
        InterfaceOutput,
        LocalInput,
        LocalOutput,
        Locker,
        Sensor,
        Strike,
        Supervised,
        VirtualInput,
        VirtualOutput,
        // Named by 039 (a door's sensors and locks).
        DoorLock,
    }

    /// <summary>Running states of an entity that an entity query can require on or off.</summary>
    [Flags]
    public enum States
    {
        None = 0,
        Offline = 1 << 1,
        Deleted = 1 << 3,
        // Named by 040 (the report tasks' sharing filters).
        Shared = 1 << 4,
        SharedOverride = 1 << 5,
        // Named by 039 (the I/O zone page's unit selector): a flag of its own.
        Online = 1 << 6,
        // Named by 039's drill-downs (names only, each its own bit).
        DoorBypassed = 1 << 7,
        ReportError = 1 << 8,
        Invalid = 1 << 9,
        // Named by 039's cardholder group and area tabs (a shared entity's browser queries), each its own bit.
        Running = 1 << 10,
        ActiveCustom1 = 1 << 11,
    }
}
