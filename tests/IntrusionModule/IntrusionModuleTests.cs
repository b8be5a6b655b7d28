/*
 * Tests the client intrusion module in two ways, each without a user interface. The job tests load
 * a Directory from a client XML file and log a workspace on. They then check the licence gate, the
 * routables sent when arming, and the bypass and disarm checks against real entities and
 * privileges. The rule tests run IntrusionValidation against a FakeIntrusionArea held in a
 * FakeProxy and FakeWorkspace, where each step flips one state, capability or denied privilege.
 * Unit endpoint settings are expanded into the units to enrol, and staged unit settings go through
 * an XML round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using System.Xml.Serialization;
using ClientHost;
using Lantedor.Directory.StandIn;
using Lantedor.Epsilon.ModuleIntrusionDetection;
using Lantedor.IntrusionDetection.Common;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.IntrusionDetection.Module;
using Lantedor.IntrusionDetection.Module.Dialogs;
using Lantedor.IntrusionDetection.Module.Staging.Data;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.Unit;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Tests.ClientLibraries;
using Xunit;
using Caps = Lantedor.Synergis.Common.Config.Enumerations.IntrusionAreaCapabilities;
using IntrusionDetectionModule = Lantedor.Epsilon.ModuleIntrusionDetection.Module;

namespace Tests.IntrusionModule
{
    // The 043 intrusion module's jobs whose code runs without WPF (its commands, pages and dialogs derive from WPF
    // types Mono cannot load: those were followed through the code), and the rules they rest on.

    // The Directory's intrusion area as the checks read it; it keeps the commands it is sent.
    class FakeIntrusionArea : FakeEntity, IBOIntrusionArea
    {
        /// <summary>
        /// By default it is disarmed and running, with instant master and perimeter arming, disarm,
        /// trigger, silence and acknowledge. It has no delayed, forced or forced-bypass arming, so
        /// rule tests add or remove single capabilities from here.
        /// </summary>
        public FakeIntrusionArea() : base(EntityType.IntrusionArea) { }
        /// <summary>
        /// Each command method below appends a short string here instead of acting on a panel.
        /// </summary>
        public List<string> Sent = new List<string>();
        public ArmingState ArmingState { get; set; } = ArmingState.Disarmed;
        public IntrusionAlarmState AlarmState { get; set; }
        public Caps Capabilities { get; set; } = Caps.InstantMasterArm | Caps.InstantPerimeterArm | Caps.Disarm | Caps.TriggerIntrusionAlarm | Caps.SilenceAlarm | Caps.AcknowledgeAlarm;
        public bool Running { get; set; } = true;
        /// <summary>
        /// RunningState follows the Running flag, so a test stops the area with one bool.
        /// </summary>
        public RunningState RunningState => Running ? RunningState.Running : RunningState.NotRunning;
        public bool IsBypassed => false;
        public bool InputTrouble => false;
        /// <summary>
        /// new hides the base entity's member with a fixed false.
        /// </summary>
        public new bool IsFederated => false;
        public string PhysicalName { get; set; }
        public Guid IntrusionUnit { get; set; }
        public IList<Guid> Inputs { get; } = new List<Guid>();
        public List<Guid> Cameras { get; set; } = new List<Guid>();
        public void SetInputs(IEnumerable<Guid> inputs) { }
        public void AddOwner(EntityOwnershipInfo owner) { }
        public void ArmZone(ArmingData arming) => Sent.Add("arm " + arming);
        public void DisarmZone() => Sent.Add("disarm");
        public void TriggerIntrusionAlarm() => Sent.Add("trigger");
        public void SilenceIntrusionAlarm() => Sent.Add("silence");
        public void AcknowledgeIntrusionAlarm() => Sent.Add("acknowledge");
        /// <summary>
        /// Role is fixed per area while Owners builds a new RoleOwners on every read, so every read
        /// reports the same master role.
        /// </summary>
        public readonly Guid Role = Guid.NewGuid();
        public override IEntityOwners Owners => new RoleOwners { MasterRole = Role };
    }

    /// <summary>
    /// A one-entry owner set: a master role of the intrusion detection system type, with empty
    /// application and external entity ids.
    /// </summary>
    class RoleOwners : IEntityOwners
    {
        public Guid MasterRole { get; set; }
        public ExternalSystemType MasterRoleType => ExternalSystemType.IntrusionDetectionSystem;
        public int Count => 1;
        public Guid MasterApplication => Guid.Empty;
        public Guid MasterExternalEntity => Guid.Empty;
        public ICollection<Guid> Roles => new List<Guid> { MasterRole };
        public bool HasOwnerOfType(ExternalSystemType type) => type == MasterRoleType;
        /// <summary>
        /// Enumerating yields the single ownership record built from the same values the properties
        /// return.
        /// </summary>
        public IEnumerator<Lantedor.Synergis.Common.EntityOwnershipInfo> GetEnumerator() { yield return new Lantedor.Synergis.Common.EntityOwnershipInfo(MasterRole, MasterRoleType, MasterApplication, true); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Tests in this collection do not run in parallel with each other, since they share the
    /// FeatureAvailabilityManager singleton.
    /// </summary>
    [Collection("FeatureAvailabilityManager")]
    public class IntrusionModuleJobTests
    {
        [Fact]
        public void Module_start_is_refused_by_the_system_licence()
        {
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"));
            var proxy = directory.Connect(ApplicationType.SecurityDesk);
            var workspace = new ClientWorkspace(proxy, ApplicationType.SecurityDesk);
            Assert.True(proxy.Logon("operator", "operator"));
            FeatureAvailabilityManager.Instance.Initialize(workspace);
            // Initialize takes the logged-on workspace and must come before InitializeFeatures;
            // only then is IsAvailable asked.
            FeatureAvailabilityManager.Instance.InitializeFeatures();

            // With the Directory's licence loaded this way, the intrusion module type reports as
            // unavailable.
            Assert.False(FeatureAvailabilityManager.Instance.IsAvailable(typeof(IntrusionDetectionModule)));
        }

        // The client host's Directory file: its Intrusion Detection role, intrusion area and inputs (the front door's is bypassable).
        static readonly Guid IntrusionRole = Guid.Parse("e5a20afc-c17e-4966-8fb3-958e7fc170ed");
        /// <summary>
        /// These ids must match the entities in client.xml, or the Find and check calls below find
        /// nothing.
        /// </summary>
        static readonly Guid GroundFloor = Guid.Parse("153d750f-65dd-44d7-8005-84dc39dfb448");
        static readonly Guid FrontDoorContact = Guid.Parse("94b48a4d-5903-402a-ae01-ee7b17b37368");
        static readonly Guid HallMotion = Guid.Parse("0f8e88a1-284f-41b8-8bc4-80ab30489b42");

        /// <summary>
        /// Each call loads the file again and returns a separate DirectoryServer, so a test that
        /// edits privileges or attributes does not affect the others. The password is the user
        /// name.
        /// </summary>
        static (DirectoryServer, ClientWorkspace) ClientDirectory(string user = "operator")
        {
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"));
            var proxy = directory.Connect(ApplicationType.SecurityDesk);
            var workspace = new ClientWorkspace(proxy, ApplicationType.SecurityDesk);
            Assert.True(proxy.Logon(user, user));
            return (directory, workspace);
        }

        [Fact]
        public void Arming_from_system_status_sends_the_arm_action_as_the_user_and_writes_the_activity_trail()
        {
            var (directory, workspace) = ClientDirectory();
            var sent = new List<Routable>();
            // Every routable the directory sends is captured in send order.
            directory.RoutableSent += (s, e) => sent.Add(e.Routable);

            Assert.True(workspace.TryArmIntrusionArea(GroundFloor, ArmingData.InstantMaster()));

            // The arm action is sent first, addressed to the area and its intrusion role.
            var arm = Assert.IsType<ArmIntrusionAreaAction>(sent[0]);
            Assert.Equal(GroundFloor, arm.Recipient);
            Assert.Equal(IntrusionRole, arm.ExternalSystem);
            Assert.Equal(ArmingData.InstantMaster(), arm.Arming);
            // The action's source event is a manual action by the logged-on user, and it runs on
            // the always schedule.
            Assert.Equal(EventType.ManualAction, arm.SourceEvent.Type);
            Assert.Equal(workspace.Proxy.CurrentUserGuid, arm.SourceEvent.SourceEntity);
            Assert.Equal(Guids.AlwaysSchedule, arm.Schedule);
            // The second routable inserts exactly one activity trail entry for the master arm of
            // the same area.
            var trail = Assert.IsType<InsertActivityTrailsAction>(sent[1]).InsertList.Single();
            Assert.Equal(ActivityType.IntrusionAreaArmMaster, trail.Activity);
            Assert.Equal(GroundFloor, trail.ImpactedEntityId);
        }

        [Fact]
        public void Bypass_is_offered_on_a_bypassable_input_to_a_user_who_may_modify_intrusion_units()
        {
            var (directory, workspace) = ClientDirectory();

            Assert.True(IntrusionValidation.CanChangeInputBypass(workspace, FrontDoorContact));
            // The hall motion input is not bypassable, so the check refuses even for a user with
            // the privilege.
            Assert.False(IntrusionValidation.CanChangeInputBypass(workspace, HallMotion));
            ((BOUser)directory.FindByName("operator")).Privileges.Remove(Privilege.ModifyIntrusionUnits.Id);
            // Removing the privilege after the workspace exists still changes the answer, so
            // privileges are read when the check runs.
            Assert.False(IntrusionValidation.CanChangeInputBypass(workspace, FrontDoorContact));
        }

        [Fact]
        public void Disarming_for_an_impersonated_user_needs_that_users_privilege()
        {
            var (directory, workspace) = ClientDirectory("admin");
            // The area is marked Armed so that disarming is a valid request and only the privilege
            // decides.
            directory.Find(GroundFloor).Attributes["ArmingState"] = "Armed";
            var user = (BOUser)directory.FindByName("operator");

            // Logged on as admin, but the third argument names the user whose privilege is
            // checked.
            Assert.True(IntrusionValidation.CanDisarmIntrusionArea(workspace, GroundFloor, user.EntityGuid));
            user.Privileges.Remove(Privilege.ArmDisarmIntrusionArea.Id);
            Assert.False(IntrusionValidation.CanDisarmIntrusionArea(workspace, GroundFloor, user.EntityGuid));
        }

        [Fact]
        public void Arming_an_area_the_checks_refuse_sends_nothing()
        {
            var (directory, workspace) = ClientDirectory();
            var sent = new List<Routable>();
            directory.RoutableSent += (s, e) => sent.Add(e.Routable);
            // DisarmedNotReady makes the arming checks refuse.
            directory.Find(GroundFloor).Attributes["ArmingState"] = "DisarmedNotReady";

            // A refused check returns false before anything is sent, so neither the action nor the
            // trail goes out.
            Assert.False(workspace.TryArmIntrusionArea(GroundFloor, ArmingData.InstantMaster()));
            Assert.Empty(sent);
        }

        [Fact]
        public void Event_to_action_trigger_alarm_is_built_as_its_editor_reads_it_and_refused_without_the_privilege()
        {
            var proxy = new FakeProxy();
            var area = proxy.Add(new FakeIntrusionArea());
            var workspace = new FakeWorkspace(proxy);
            // ActionBuilder gives the concrete action type for the action kind, and the test sets
            // Recipient as the editor would.
            var action = Assert.IsType<TriggerIntrusionAlarmAction>(ActionBuilder.Build(ActionType.TriggerIntrusionAlarm));
            action.Recipient = area.EntityGuid;
            var handler = new Lantedor.Epsilon.ModuleIntrusionDetection.ActionHandlers.TriggerIntrusionAlarmActionHandler();
            // The handler reads privileges through the workspace passed here, so denying one
            // afterwards changes CanExecute.
            handler.Initialize(workspace);

            Assert.True(handler.CanExecute(action));
            workspace.Denied.Add(Privilege.TriggerIntrusionAlarm.Id);
            Assert.False(handler.CanExecute(action));
        }

        [Fact]
        public void Enrolment_from_an_ip_range_gives_one_unit_an_address_of_the_range()
        {
            var extension = Guid.NewGuid();
            var settings = new UnitEndPointSettings { CommunicationType = CommunicationType.Ip, FromIpAddress = IPAddress.Parse("127.0.0.5"), ToIpAddressLastDigit = 7, IsIpRangeEnabled = true, FromCommandPort = 4000 };

            var infos = settings.GetAddUnitInfos(extension).ToList();

            Assert.Equal(new[] { "127.0.0.5", "127.0.0.6", "127.0.0.7" }, infos.Select(i => i.Address.ToString()));
            Assert.All(infos, i => Assert.Equal(4000, i.Port));
            Assert.All(infos, i => Assert.Equal(extension, i.Extension));
            Assert.All(infos, i => Assert.Equal(UnitEndPointType.Tcp, i.EndPointType));
        }

        [Fact]
        public void Staging_export_and_import_keep_each_unit_and_its_extension_settings()
        {
            var saved = new List<StagedUnitSettings>
            {
                new StagedUnitSettings { StagingName = "Config 1", Manufacturer = "Example", Extension = Guid.NewGuid(), ProductName = "Panel", CommunicationType = CommunicationType.Ip,
                    FromIpAddress = "127.0.0.5", ToIpAddressLastDigit = 9, IsIpRangeEnabled = true, FromCommandPort = 4000, StagingSettings = new XElement("Staging", new XAttribute("Zones", 8)) },
                new StagedUnitSettings { StagingName = "Config 2", CommunicationType = CommunicationType.Serial, SelectedComPort = 3 },
            };
            // The staging page's export and import: the list as XML text, and back.
            var serializer = new XmlSerializer(typeof(List<StagedUnitSettings>));
            var text = new StringWriter();
            // StagingSettings is an XElement and must survive serialization as XML.
            serializer.Serialize(text, saved);

            var loaded = (List<StagedUnitSettings>)serializer.Deserialize(new StringReader(text.ToString()));

            Assert.Equal(new[] { "Config 1", "Config 2" }, loaded.Select(u => u.StagingName));
            Assert.Equal(saved[0].Extension, loaded[0].Extension);
            Assert.Equal("127.0.0.5", loaded[0].FromIpAddress);
            Assert.True(loaded[0].IsIpRangeEnabled);
            Assert.Equal("8", (string)loaded[0].StagingSettings.Attribute("Zones"));
            // Config 2 never set StagingSettings, so it comes back null rather than as an empty
            // element.
            Assert.Null(loaded[1].StagingSettings);
            Assert.Equal(CommunicationType.Serial, loaded[1].CommunicationType);
            Assert.Equal(3, loaded[1].SelectedComPort);
        }
    }

    public class IntrusionRuleTests
    {
        /// <summary>
        /// set runs on the area before the workspace is built, so a test can start from any state.
        /// </summary>
        static (FakeWorkspace, FakeIntrusionArea) Area(Action<FakeIntrusionArea> set = null)
        {
            var proxy = new FakeProxy();
            var area = proxy.Add(new FakeIntrusionArea());
            set?.Invoke(area);
            return (new FakeWorkspace(proxy), area);
        }

        [Fact]
        public void A_regular_arming_needs_a_running_ready_area_the_capability_and_the_privilege()
        {
            var (workspace, area) = Area();
            Assert.True(IntrusionValidation.CanArmIntrusionArea(workspace, area.EntityGuid, ArmingData.InstantMaster()));
            // The default capabilities hold no delayed arming, so a delayed master arm is refused.
            Assert.False(IntrusionValidation.CanArmIntrusionArea(workspace, area.EntityGuid, ArmingData.DelayedMaster()));

            // Each condition alone refuses arming: not ready, then not running, then privilege
            // denied. Each is reset before the next is tried.
            area.ArmingState = ArmingState.DisarmedNotReady;
            Assert.False(IntrusionValidation.CanArmIntrusionArea(workspace, area.EntityGuid, ArmingData.InstantMaster()));
            area.ArmingState = ArmingState.Disarmed;
            area.Running = false;
            Assert.False(IntrusionValidation.CanArmIntrusionArea(workspace, area.EntityGuid, ArmingData.InstantMaster()));
            area.Running = true;
            workspace.Denied.Add(Privilege.ArmDisarmIntrusionArea.Id);
            Assert.False(IntrusionValidation.CanArmIntrusionArea(workspace, area.EntityGuid, ArmingData.InstantMaster()));
        }

        [Fact]
        public void An_area_not_ready_or_in_alarm_takes_only_a_forced_arming()
        {
            // Not ready, with the ForceArm capability added.
            var (workspace, area) = Area(a => { a.ArmingState = ArmingState.DisarmedNotReady; a.Capabilities |= Caps.ForceArm; });
            var forced = new ArmingData(ArmingData.ArmScope.Master, ArmingData.ArmTiming.Immediate, TimeSpan.Zero, ArmingData.ArmType.Force);

            Assert.True(IntrusionValidation.CanArmIntrusionArea(workspace, area.EntityGuid, forced));
            area.ArmingState = ArmingState.Disarmed;
            // Once the area is ready again, the forced arm is refused and only a regular one would
            // do.
            Assert.False(IntrusionValidation.CanArmIntrusionArea(workspace, area.EntityGuid, forced));
            area.AlarmState = IntrusionAlarmState.InAlarm;
            // In alarm, the filter drops the regular instant master arm and keeps only the forced
            // one.
            Assert.Equal(new[] { forced }, IntrusionValidation.FilterInvalidArmings(workspace, area.EntityGuid, new[] { ArmingData.InstantMaster(), forced }));
        }

        [Fact]
        public void Rearming_an_armed_area_to_another_scope_needs_the_forced_bypass_capability()
        {
            var (workspace, area) = Area(a => a.ArmingState = ArmingState.Armed);
            // Switching an armed area to perimeter is refused until AllowForcedBypass is added.
            Assert.False(IntrusionValidation.CanArmIntrusionArea(workspace, area.EntityGuid, ArmingData.InstantPerimeter()));
            area.Capabilities |= Caps.AllowForcedBypass;
            Assert.True(IntrusionValidation.CanArmIntrusionArea(workspace, area.EntityGuid, ArmingData.InstantPerimeter()));
            area.ArmingState = ArmingState.PartiallyArmed;
            // A partly armed area refuses the same rearm even with that capability.
            Assert.False(IntrusionValidation.CanArmIntrusionArea(workspace, area.EntityGuid, ArmingData.InstantPerimeter()));
        }

        [Fact]
        public void Disarming_needs_an_armed_area_or_an_alarm_the_panel_cannot_acknowledge()
        {
            var (workspace, area) = Area();
            // A disarmed area with no alarm has nothing to disarm.
            Assert.False(IntrusionValidation.CanDisarmIntrusionArea(workspace, area.EntityGuid));
            area.ArmingState = ArmingState.Armed;
            Assert.True(IntrusionValidation.CanDisarmIntrusionArea(workspace, area.EntityGuid));

            area.ArmingState = ArmingState.Disarmed;
            area.AlarmState = IntrusionAlarmState.InAlarm;
            // A disarmed area in alarm is refused while the area can acknowledge the alarm itself.
            Assert.False(IntrusionValidation.CanDisarmIntrusionArea(workspace, area.EntityGuid));
            area.Capabilities &= ~Caps.AcknowledgeAlarm;
            // Without acknowledge, disarming is the way out of the alarm, so it is allowed until
            // the Disarm capability is removed too.
            Assert.True(IntrusionValidation.CanDisarmIntrusionArea(workspace, area.EntityGuid));
            area.Capabilities &= ~Caps.Disarm;
            Assert.False(IntrusionValidation.CanDisarmIntrusionArea(workspace, area.EntityGuid));
        }

        [Fact]
        public void An_alarm_is_triggered_only_on_a_running_area_not_already_in_alarm()
        {
            var (workspace, area) = Area();
            Assert.True(IntrusionValidation.CanTriggerIntrusionAlarm(workspace, area.EntityGuid));
            area.AlarmState = IntrusionAlarmState.InAlarm;
            Assert.False(IntrusionValidation.CanTriggerIntrusionAlarm(workspace, area.EntityGuid));
            area.AlarmState = IntrusionAlarmState.NoAlarm;
            area.Capabilities &= ~Caps.TriggerIntrusionAlarm;
            Assert.False(IntrusionValidation.CanTriggerIntrusionAlarm(workspace, area.EntityGuid));
            // An id unknown to the proxy is refused rather than throwing.
            Assert.False(IntrusionValidation.CanTriggerIntrusionAlarm(workspace, Guid.NewGuid()));
        }

        [Fact]
        public void Silencing_and_acknowledging_need_their_privilege_capability_and_a_running_area()
        {
            // A silenced alarm can still be silenced and acknowledged.
            var (workspace, area) = Area(a => a.AlarmState = IntrusionAlarmState.Silenced);
            Assert.True(IntrusionValidation.CanSilenceIntrusionAreaAlarm(workspace, area.EntityGuid));
            Assert.True(IntrusionValidation.CanAcknowledgeIntrusionAreaAlarm(workspace, area.EntityGuid));
            area.AlarmState = IntrusionAlarmState.Disarmed;
            // With AlarmState Disarmed there is nothing to acknowledge.
            Assert.False(IntrusionValidation.CanAcknowledgeIntrusionAreaAlarm(workspace, area.EntityGuid));

            area.AlarmState = IntrusionAlarmState.InAlarm;
            workspace.Denied.Add(Privilege.SilenceIntrusionAlarm.Id);
            workspace.Denied.Add(Privilege.AckIntrusionAlarm.Id);
            Assert.False(IntrusionValidation.CanSilenceIntrusionAreaAlarm(workspace, area.EntityGuid));
            Assert.False(IntrusionValidation.CanAcknowledgeIntrusionAreaAlarm(workspace, area.EntityGuid));
            // The denied privileges are cleared so that only the stopped area refuses the silence
            // below.
            workspace.Denied.Clear();
            area.Running = false;
            Assert.False(IntrusionValidation.CanSilenceIntrusionAreaAlarm(workspace, area.EntityGuid));
        }

        [Fact]
        public void A_port_range_wins_over_an_address_range_and_a_serial_unit_is_on_its_com_port()
        {
            // Both ranges are on; the port range decides, so units take ports 4000 and 4001, all
            // on the first address 127.0.0.5.
            var settings = new UnitEndPointSettings { CommunicationType = CommunicationType.Ip, FromIpAddress = IPAddress.Parse("127.0.0.5"), ToIpAddressLastDigit = 9, IsIpRangeEnabled = true,
                IsPortRangeEnabled = true, FromCommandPort = 4000, ToCommandPort = 4001 };
            var infos = settings.GetAddUnitInfos(Guid.Empty).ToList();
            Assert.Equal(new[] { 4000, 4001 }, infos.Select(i => i.Port));
            Assert.All(infos, i => Assert.Equal("127.0.0.5", i.Address.ToString()));

            // A To port below the From port gives no units at all.
            settings.ToCommandPort = 3999;
            Assert.Empty(settings.GetAddUnitInfos(Guid.Empty));

            settings.CommunicationType = CommunicationType.Serial;
            settings.SelectedComPort = 3;
            // A serial unit is a single unit whose port name is "COM" followed by the selected
            // number, here COM3.
            var serial = Assert.Single(settings.GetAddUnitInfos(Guid.Empty));
            Assert.Equal("COM3", serial.SerialPort);
            Assert.Equal(UnitEndPointType.Serial, serial.EndPointType);
        }

        [Fact]
        public void A_single_kind_of_connection_fixes_the_communication_type()
        {
            // With Serial the only capability, the Ip setting is changed to Serial.
            var settings = new UnitEndPointSettings { CommunicationType = CommunicationType.Ip, CommunicationCapabilities = CommunicationCapabilities.Serial };
            settings.FixComTypeBasedOnCapabilities();
            Assert.Equal(CommunicationType.Serial, settings.CommunicationType);
            settings.CommunicationCapabilities = CommunicationCapabilities.Ip | CommunicationCapabilities.Serial;
            // With both capabilities the type is left as it was, Serial from the previous call.
            settings.FixComTypeBasedOnCapabilities();
            Assert.Equal(CommunicationType.Serial, settings.CommunicationType);
        }
    }
}
