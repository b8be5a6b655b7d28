/*
 * Checks an options extension and unit enrollers that the host discovers in the test module.
 * TestOptionsExtension keeps its values in a dictionary and saves them into the static Stored
 * dictionary, which outlives any workspace. A second workspace's extension therefore loads the
 * values back. Each TestEnroller subclass answers only add requests of its own unit type with a
 * pending status and can raise later statuses. UnitEnrollmentService must collect both enrollers
 * and replace a pending status when its enroller reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClientHost;
using Lantedor.Platform.Interfaces.Unit;
using Lantedor.Platform.Interfaces.UnitDiscovery;
using Lantedor.Platform.UnitDiscovery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Unit;
using Lantedor.Synergis.Routables.Actions.Unit;
using Lantedor.Windows.Data.Options;
using Lantedor.Workspace.Options;
using Xunit;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Tests.ClientHost
{
    // A module's options extension, found by the host among the test module's classes; it stores its settings in
    // memory. (OptionsExtensionBase and DiscoveredUnit hold WPF image fields, which Mono cannot load: the modules' own
    // extensions and a discovered unit are followed through the code.)
    [OptionExtension("ClientHostTestOptionsExtension.xml")]
    public sealed class TestOptionsExtension : IOptionsExtension, Lantedor.Workspace.IWorkspaceExtension
    {
        /// <summary>
        /// Static so that saved values survive from one workspace to the next within the process;
        /// the options test clears it first.
        /// </summary>
        public static readonly Dictionary<string, object> Stored = new Dictionary<string, object>();
        /// <summary>
        /// ViewType starts at 1 until Load copies stored values over it.
        /// </summary>
        readonly Dictionary<string, object> m_values = new Dictionary<string, object> { { "ViewType", 1 } };
        public Lantedor.Workspace.IWorkspace Workspace;
        public int AddPagesCalls;
        public string InternalName => "ClientHostTest";
        /// <summary>
        /// The dictionary getter throws for a name never set; only ViewType has a default.
        /// </summary>
        public object this[string name] { get => m_values[name]; set => m_values[name] = value; }
        public void Initialize(Lantedor.Workspace.IWorkspace workspace) => Workspace = workspace;
        /// <summary>
        /// Stored values overlay the defaults key by key, and keys that are not stored keep their
        /// defaults.
        /// </summary>
        public void Load() { foreach (var pair in Stored) m_values[pair.Key] = pair.Value; }
        public void Save() { foreach (var pair in m_values) Stored[pair.Key] = pair.Value; }
        /// <summary>
        /// Counts calls and returns no page, so the workspace's page list stays empty.
        /// </summary>
        public IList<IOptionsPage> CreatePages() { AddPagesCalls++; return new List<IOptionsPage>(); }
        public void RegisterPropertyChangedCallback(string name, System.Windows.PropertyChangedCallback callback) { }
        public void UnregisterPropertyChangedCallback(string name, System.Windows.PropertyChangedCallback callback) { }
        public string GetXmlData(PersistenceStoreType store) => null;
    }

    // Two modules' enrollers, each of its unit type; each builds the statuses of its extension type's enrolments.
    public abstract class TestEnroller : IUnitEnroller
    {
        public IWorkspace Workspace;
        public bool IsAutoEnrollSupported => true;
        public abstract UnitType UnitType { get; }
        public event EventHandler<IList<IUnitAddStatus>> AddUnitStatusChanged;
        /// <summary>
        /// The params array is passed as the IList of statuses to every handler; nothing is raised
        /// when there is no handler.
        /// </summary>
        public void Raise(params IUnitAddStatus[] statuses) => AddUnitStatusChanged?.Invoke(this, statuses);
        public void Initialize(IWorkspace workspace) => Workspace = workspace;
        public void AddUnit(DiscoveredUnit unit) { }
        public void AddUnit(DiscoveredUnit unit, Guid roleGuid) { }
        public void AddUnits(IEnumerable<DiscoveredUnit> units) { }
        public void AddUnits(IEnumerable<DiscoveredUnit> units, Guid roleGuid) { }
        /// <summary>
        /// Returns a status only when the request's unit type byte matches this enroller's type,
        /// otherwise null. An access control request thus gets "pending" from TestAccessEnroller
        /// and null from TestVideoEnroller.
        /// </summary>
        public IUnitAddStatus BuildUnitAddStatus(AddUnitInfo info) => info.UnitType == (byte)UnitType ? new TestAddStatus(info.Address, "pending") : null;
        public IList<DiscoveredUnit> GetEnrolledUnits() => new List<DiscoveredUnit>();
        public void ManuallyAddUnit() { }
        public void ManuallyAddUnit(AddUnitConfig addUnitConfig) { }
        public void ManuallyAddUnit(DiscoveredUnit unit) { }
    }

    public sealed class TestVideoEnroller : TestEnroller { public override UnitType UnitType => UnitType.VideoUnit; }

    public sealed class TestAccessEnroller : TestEnroller { public override UnitType UnitType => UnitType.AccessControlUnit; }

    /// <summary>
    /// Every value is fixed except the address and status, and Name repeats the address.
    /// </summary>
    public sealed class TestAddStatus : IUnitAddStatus
    {
        public TestAddStatus(string address, string status) { UnitAddress = address; Status = status; }
        public Guid Guid => Guid.Empty;
        public EntityType Type => EntityType.Unit;
        public string Name => UnitAddress;
        public string Status { get; }
        public ManualUnitEnrollmentState ProgressState => ManualUnitEnrollmentState.Pending;
        public bool IsFinished => false;
        public bool IsSuccess => false;
        public bool HasWarning => false;
        public Guid UnitId => Guid.Empty;
        public string UnitAddress { get; }
        public ushort UnitPort => 0;
    }

    [Collection("FeatureAvailabilityManager")]
    public class EnrollmentAndOptionsTests
    {
        [Fact]
        public void A_module_options_extension_is_found_by_name_and_type_and_its_saved_settings_come_back()
        {
            // Stored is static, so values left by an earlier test would otherwise be loaded.
            TestOptionsExtension.Stored.Clear();
            var workspace = ClientHostTests.Start();
            ModuleLoader.Load(workspace, new[] { typeof(Module).Assembly }, TextWriter.Null);
            // The extension is found by its InternalName; a name no extension has gives null.
            var options = workspace.Options["ClientHostTest"];
            Assert.IsType<TestOptionsExtension>(options);
            Assert.Same(options, workspace.Options.Get<TestOptionsExtension>());
            Assert.Same(workspace, ((TestOptionsExtension)options).Workspace);
            Assert.Null(workspace.Options["UserInteraction"]);
            Assert.Empty(workspace.CreateOptionPages());
            // CreateOptionPages asked the extension for its pages once.
            Assert.Equal(1, ((TestOptionsExtension)options).AddPagesCalls);

            options["ViewType"] = 3;
            // Save copies the changed ViewType 3 into Stored.
            workspace.Options.Save();
            var next = ClientHostTests.Start();
            ModuleLoader.Load(next, new[] { typeof(Module).Assembly }, TextWriter.Null);
            // The new workspace's extension starts at 1, and Load brings back the 3 saved by the
            // first workspace.
            Assert.Equal(3, next.Options["ClientHostTest"]["ViewType"]);
        }

        [Fact]
        public void The_modules_enrollers_are_registered_and_an_enrolment_they_notify_is_pending_until_its_enroller_reports_it()
        {
            var workspace = ClientHostTests.Start();
            var service = new UnitEnrollmentService(workspace, TextWriter.Null);
            // The service is registered before the module loads; the test then expects it to hold
            // both enrollers, each initialized with the workspace.
            workspace.Register(service);
            ModuleLoader.Load(workspace, new[] { typeof(Module).Assembly }, TextWriter.Null);
            var access = service.UnitEnrollers.OfType<TestAccessEnroller>().Single();
            Assert.Same(workspace, access.Workspace);
            Assert.Same(workspace, service.UnitEnrollers.OfType<TestVideoEnroller>().Single().Workspace);

            // The request is of the access control type, so only TestAccessEnroller builds a
            // status, and exactly one pending entry results.
            service.NotifyAddUnitAction(null, new AddUnitInfo { UnitType = (byte)UnitType.AccessControlUnit, Address = "127.0.0.1" }, Guid.Empty, Guid.Empty, Guid.Empty, false);
            Assert.Equal("pending", Assert.Single(service.PendingEnrollments).Status);

            access.Raise(new TestAddStatus("127.0.0.1", "enrolled"));
            // The enroller's report for the same address leaves one entry, now showing its status.
            Assert.Equal("enrolled", Assert.Single(service.PendingEnrollments).Status);
        }
    }
}
