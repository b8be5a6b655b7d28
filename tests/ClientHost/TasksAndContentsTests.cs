/*
 * Checks that modules loaded from this test assembly feed two client services: the tile content
 * builder service, which asks registered builders for content in priority order, and the page
 * service, which lists task and report types per application. Load connects to a Directory read
 * from the output folder, logs on, primes the process-wide feature manager and loads the modules.
 * The builders record each call in static state, which each test clears before it asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClientHost;
using Lantedor.Directory.StandIn;
using Lantedor.Epsilon.Common.Interfaces.Extensibility;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Xunit;

namespace Tests.ClientHost
{
    // The test module's content builders: each notes that it was asked and what, and answers nothing (the content
    // classes hold WPF types, which Mono cannot load).
    public abstract class NotingBuilder : IContentBuilderExtension
    {
        /// <summary>
        /// Shared by every builder instance and every test; the append order is the order in which
        /// the service asked, and the tests compare against it.
        /// </summary>
        public static readonly List<string> Asked = new List<string>();
        /// <summary>
        /// Holds only the input of the most recent Build call.
        /// </summary>
        public static object Input;
        public abstract int Priority { get; }
        public virtual ContentTypes ContentTypes => ContentTypes.Default;
        public void Initialize(Lantedor.Workspace.IWorkspace workspace) { }
        /// <summary>
        /// Always returns null; the tests expect one service Build call to reach every eligible
        /// builder and still end with null.
        /// </summary>
        public ITileContentGroup Build(object input)
        {
            Asked.Add(GetType().Name);
            Input = input;
            return null;
        }
    }

    /// <summary>
    /// The priorities order the asking: 90 first, then 50, then 10, as the first test asserts.
    /// </summary>
    public sealed class LowBuilder : NotingBuilder { public override int Priority => 10; }
    public sealed class HighBuilder : NotingBuilder { public override int Priority => 90; }
    public sealed class VideoBuilder : NotingBuilder
    {
        public override int Priority => 50;
        /// <summary>
        /// The only builder whose types include Video, so a Video-only request reaches it alone;
        /// the other two keep the default types.
        /// </summary>
        public override ContentTypes ContentTypes => ContentTypes.Video | ContentTypes.VideoContent;
    }

    // The test module's task pages and reports, each for the applications its configuration names (or any); the last
    // report only backs another task.
    [Task("{6f1c2a3b-0d4e-4f5a-9b6c-7d8e9f0a1b01}", 1, "{6f1c2a3b-0d4e-4f5a-9b6c-7d8e9f0a1b00}", null, null, 1, false)]
    [TaskConfiguration(ApplicationType.SecurityDesk)]
    public sealed class DeskTaskPage { }

    [Task("{6f1c2a3b-0d4e-4f5a-9b6c-7d8e9f0a1b02}", 2, "{6f1c2a3b-0d4e-4f5a-9b6c-7d8e9f0a1b00}", null, null, 2, false)]
    [TaskConfiguration(ApplicationType.Config, ApplicationType.Server, IsUnique = true)]
    public sealed class ConfigTaskPage { }

    /// <summary>
    /// With no task configuration, the page is listed for every application, including those no
    /// other page names.
    /// </summary>
    [Task("{6f1c2a3b-0d4e-4f5a-9b6c-7d8e9f0a1b03}", 3, "{6f1c2a3b-0d4e-4f5a-9b6c-7d8e9f0a1b00}", null, null, 3, false)]
    public sealed class AnyApplicationTaskPage { }

    [Lantedor.Synergis.Reporting.Report("{6f1c2a3b-0d4e-4f5a-9b6c-7d8e9f0a1b04}", 4, (Lantedor.Sentinel.Common.Enumerations.Images.SmallImage)0, null)]
    [TaskConfiguration(ApplicationType.SecurityDesk)]
    public sealed class DeskReport { }

    /// <summary>
    /// Its configuration answers false to ShowInClients, which keeps it out of every application's
    /// task list even though the report is declared.
    /// </summary>
    [Lantedor.Synergis.Reporting.Report("{6f1c2a3b-0d4e-4f5a-9b6c-7d8e9f0a1b05}", 5, (Lantedor.Sentinel.Common.Enumerations.Images.SmallImage)0, null)]
    [Lantedor.Synergis.Reporting.ReportConfiguration(typeof(BackingReport.Configuration))]
    public sealed class BackingReport
    {
        public sealed class Configuration : Lantedor.Synergis.Reporting.ProxyReportConfiguration
        {
            public override bool ShowInClients => false;
        }
    }

    /// <summary>
    /// Shares a collection with the feature availability tests, so xUnit never runs them in
    /// parallel with this class; both initialize the one process-wide manager.
    /// </summary>
    [Collection("FeatureAvailabilityManager")]
    public class TasksAndContentsTests
    {
        /// <summary>
        /// Overwritten by each Load call, so it holds the proxy of the last connection.
        /// </summary>
        static DirectoryProxy Proxy;

        static List<Lantedor.Synergis.Windows.Data.ModuleBase> Load(ApplicationType application)
        {
            // The Directory file is read relative to the test output folder, so it must be copied
            // there under directories.
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"));
            Proxy = directory.Connect(application);
            var workspace = new ClientWorkspace(Proxy, application);
            Assert.True(Proxy.Logon("operator", "operator"));
            // The process-wide manager is pointed at this workspace, and its features are seeded
            // before the modules are loaded.
            FeatureAvailabilityManager.Instance.Initialize(workspace);
            FeatureAvailabilityManager.Instance.InitializeFeatures();
            // Modules are discovered only in the assembly that holds Module, and the loader's
            // messages are discarded.
            return ModuleLoader.Load(workspace, new[] { typeof(Module).Assembly }, TextWriter.Null);
        }

        [Fact]
        public void A_content_is_asked_of_the_builders_by_priority()
        {
            var modules = Load(ApplicationType.SecurityDesk);
            var service = new TileContentBuilderService((Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)modules[0].Workspace);
            service.Add(modules);
            // Clearing after Add drops anything recorded while loading or registering, so the list
            // holds only the calls of the Build below.
            NotingBuilder.Asked.Clear();

            // The camera of the Directory, by its id: every builder is asked, the higher first, the camera's id under its type's key.
            Guid lobby = new Guid("b7e0c7d4-2a61-4f0e-9c55-0d7a1c2e3f41");
            Assert.Null(service.Build(lobby));
            Assert.Equal(new[] { "HighBuilder", "VideoBuilder", "LowBuilder" }, NotingBuilder.Asked);
            // The builders receive a FieldsCollection rather than the bare id, and the camera's id
            // is read back under the CameraGuid key.
            Assert.Equal(lobby, ((FieldsCollection)NotingBuilder.Input).GetValueOrDefault<Guid>("CameraGuid"));

            // A content of a type is asked only of the builders that make it.
            NotingBuilder.Asked.Clear();
            Assert.Null(service.Build(lobby, ContentTypes.Video));
            Assert.Equal(new[] { "VideoBuilder" }, NotingBuilder.Asked);

            // An entity the Directory does not hold is asked of none.
            NotingBuilder.Asked.Clear();
            // A fresh Guid is unknown to the Directory, so no builder is consulted and null comes
            // back.
            Assert.Null(service.Build(Guid.NewGuid()));
            Assert.Empty(NotingBuilder.Asked);
        }

        [Fact]
        public void An_application_lists_the_tasks_its_configuration_names()
        {
            var modules = Load(ApplicationType.SecurityDesk);

            // Sorting by name makes the comparison independent of the order in which the page
            // service finds types; BackingReport and ConfigTaskPage are absent here.
            Assert.Equal(new[] { typeof(AnyApplicationTaskPage), typeof(DeskReport), typeof(DeskTaskPage) },
                PageService.TaskTypes(modules, ApplicationType.SecurityDesk).OrderBy(t => t.Name));
            // ConfigTaskPage is listed here although its configuration names
            // ApplicationType.Config and ApplicationType.Server rather than the type asked for.
            Assert.Equal(new[] { typeof(AnyApplicationTaskPage), typeof(ConfigTaskPage) },
                PageService.TaskTypes(modules, ApplicationType.ConfigTool).OrderBy(t => t.Name));
            // Only the unconfigured page remains, so the single element needs no sort.
            Assert.Equal(new[] { typeof(AnyApplicationTaskPage) },
                PageService.TaskTypes(modules, ApplicationType.Visitor));
        }
    }
}
