/*
 * Checks the client host's module loading, using this test assembly as the module assembly. Start
 * builds a workspace from the client.xml directory and logs on. It then initializes the
 * FeatureAvailabilityManager singleton with that workspace and switches on the two features the
 * test types depend on. ModuleLoader then finds Module and the service and viewer classes beside
 * it, and registers them according to their attributes and the features. TileRulesTests covers
 * TilePattern and TileState, which need no WPF.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClientHost;
using Lantedor.Directory.StandIn;
using Lantedor.Platform.Interfaces.Components;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Data.Reflection;
using Lantedor.Workspace.Commands;
using Xunit;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Tests.ClientHost
{
    // The test assembly's own module, found by the host as a module assembly's Module class is.
    public sealed class Module : ModuleBase
    {
        public override string Name => "Test module";
        /// <summary>
        /// Counts OnWorkspaceInitialized calls; one load must call it exactly once.
        /// </summary>
        public int WorkspaceInitializedCalls;
        protected override void Initialize()
        {
            base.Initialize();
            // Even with this extra discoverable assembly entry, the tests still expect exactly one
            // module and the usual registrations.
            AddDiscoverableAssembly("Absent.UnitDiscovery.dll", new List<Type> { typeof(IDisposable) });
        }
        protected override void OnWorkspaceInitialized() => WorkspaceInitializedCalls++;
    }

    /// <summary>
    /// Discoverable(false) keeps the class out of DiscoveredTypes and out of the workspace.
    /// </summary>
    [Discoverable(false)]
    public sealed class SwitchedOffService : Lantedor.Workspace.Services.IService
    {
        public void Initialize(Lantedor.Workspace.IWorkspace workspace) { }
    }

    /// <summary>
    /// The class is registered only while the timeline provider builder feature is on.
    /// </summary>
    [FeatureAvailability(ComponentsGuid.TIMELINE_PROVIDER_BUILDER)]
    public sealed class GatedService : Lantedor.Workspace.Services.IService
    {
        public void Initialize(Lantedor.Workspace.IWorkspace workspace) { }
    }

    /// <summary>
    /// The tests expect this viewer to be registered under TileViewBuilder and its Workspace set.
    /// It is supported only for a context that has a content group.
    /// </summary>
    public sealed class TextViewer : Lantedor.Synergis.Tiles.Plugins.TileViewerBuilder
    {
        public override string Name => "Text viewer";
        public override Guid UniqueId => new Guid("3c0d1f0e-6a1e-4a55-9d8c-1b2f7a6e9c03");
        public override bool IsSupported(ITilePluginContext context) => context.ContentGroup != null;
        public override ITileViewerView CreateView() => null;
    }

    public sealed class TextService : Lantedor.Workspace.Services.IService
    {
        /// <summary>
        /// Set by Initialize; the test checks that it is the loading workspace.
        /// </summary>
        public Lantedor.Workspace.IWorkspace Workspace;
        public void Initialize(Lantedor.Workspace.IWorkspace workspace) => Workspace = workspace;
    }

    /// <summary>
    /// Shares a collection with EnrollmentAndOptionsTests, so the tests that reinitialize the
    /// FeatureAvailabilityManager singleton never run in parallel.
    /// </summary>
    [Collection("FeatureAvailabilityManager")]
    public class ClientHostTests
    {
        /// <summary>
        /// Every call builds a new workspace but reuses the singleton manager, which is initialized
        /// again with that workspace.
        /// </summary>
        internal static ClientWorkspace Start()
        {
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"));
            var proxy = directory.Connect(ApplicationType.SecurityDesk);
            var workspace = new ClientWorkspace(proxy, ApplicationType.SecurityDesk);
            Assert.True(proxy.Logon("operator", "operator"));
            var manager = FeatureAvailabilityManager.Instance;
            manager.Initialize(workspace);
            manager.InitializeFeatures();
            // Both features start on, so the gated service and the tile view builders are present
            // unless a test switches them off.
            foreach (var feature in new[] { ComponentsGuid.TILE_VIEW_BUILDER, ComponentsGuid.TIMELINE_PROVIDER_BUILDER })
                manager.ChangeAvailability(feature, true);
            return workspace;
        }

        [Fact]
        public void Module_is_loaded_and_its_commands_components_and_services_are_registered()
        {
            var workspace = Start();
            var module = (Module)ModuleLoader.Load(workspace, new[] { typeof(Module).Assembly }, TextWriter.Null).Single();

            Assert.Equal(1, module.WorkspaceInitializedCalls);
            Assert.True(workspace.HasPrivilege(Privilege.ChangeTileContext.Id));
            // The operator holds ChangeTileContext, but the pair is refused, so HasPrivileges
            // needs more than one privilege granted.
            Assert.False(workspace.HasPrivileges(Privilege.ChangeTileContext, Privilege.StartStopSequence));
            Assert.Same(workspace, workspace.Get<TextService>().Workspace);
            var viewer = Assert.Single(workspace[Components.TileViewBuilder]);
            Assert.IsType<TextViewer>(viewer);
            Assert.Same(workspace, ((TextViewer)viewer).Workspace);
            Assert.DoesNotContain(typeof(SwitchedOffService), module.DiscoveredTypes);
            Assert.Null(workspace.Get<SwitchedOffService>());
            Assert.NotNull(workspace.Get<GatedService>());
            // Of the module's discovered types, only GatedService carries a FeatureAvailability
            // attribute.
            Assert.Equal(new[] { typeof(GatedService) }, module.GetTypes<FeatureAvailabilityAttribute>());
        }

        [Fact]
        public void Features_switch_off_classes_and_component_categories()
        {
            var workspace = Start();
            // The features are switched off before Load, so discovery already drops the gated
            // types. The finally block turns them back on because the manager is shared with the
            // other tests.
            FeatureAvailabilityManager.Instance.ChangeAvailability(ComponentsGuid.TIMELINE_PROVIDER_BUILDER, false);
            FeatureAvailabilityManager.Instance.ChangeAvailability(ComponentsGuid.TILE_VIEW_BUILDER, false);
            try
            {
                var module = ModuleLoader.Load(workspace, new[] { typeof(Module).Assembly }, TextWriter.Null).Single();
                Assert.DoesNotContain(typeof(GatedService), module.DiscoveredTypes);
                Assert.Null(workspace.Get<GatedService>());
                // With TILE_VIEW_BUILDER off, the whole category is empty, even though TextViewer
                // itself carries no feature attribute.
                Assert.Empty(workspace[Components.TileViewBuilder]);
            }
            finally
            {
                FeatureAvailabilityManager.Instance.ChangeAvailability(ComponentsGuid.TIMELINE_PROVIDER_BUILDER, true);
                FeatureAvailabilityManager.Instance.ChangeAvailability(ComponentsGuid.TILE_VIEW_BUILDER, true);
            }
        }

        [Fact]
        public void Load_registers_once()
        {
            var workspace = Start();
            var module = ModuleLoader.Load(workspace, new[] { typeof(Module).Assembly }, TextWriter.Null).Single();
            // The module was already loaded by ModuleLoader, so this second Load must not register
            // the viewer again.
            module.Load();
            Assert.Single(workspace[Components.TileViewBuilder]);
        }
    }
}

namespace Tests.ClientHost
{
    // 048's tile rules that run without WPF: the pattern a page grows to, and a tile state's flags.
    public class TileRulesTests
    {
        /// <summary>
        /// Cases: 4 contents fill 2 × 2, 6 fill 2 × 3, and 7 need 3 × 3; 100 stops at 6 × 6.
        /// </summary>
        [Theory]
        [InlineData(1, 1, 1)]
        [InlineData(4, 2, 2)]
        [InlineData(6, 2, 3)]
        [InlineData(7, 3, 3)]
        [InlineData(100, 6, 6)]
        public void A_page_grows_to_the_smallest_pattern_holding_the_contents(int contents, int rows, int columns)
        {
            var pattern = TilePattern.GetDefaultPattern(contents);
            Assert.Equal(rows, pattern.Rows);
            Assert.Equal(columns, pattern.Columns);
            // The pattern returned sits at the same position in Patterns as the one equal to a new
            // TilePattern(rows, columns), so patterns are matched by value.
            Assert.Equal(TilePattern.Patterns.IndexOf(pattern), TilePattern.Patterns.IndexOf(new TilePattern(rows, columns)));
        }

        [Fact]
        public void A_tile_state_reports_each_change_once()
        {
            var state = new TileState();
            int selected = 0, modified = 0;
            state.IsSelectedChanged += (s, e) => selected++;
            state.Modified += (s, e) => modified++;

            // The second assignment of the same value and the second StopTileCycling change
            // nothing.
            state.IsSelected = true;
            state.IsSelected = true;
            state.ToggleStartStopTileCycling();
            state.StopTileCycling();
            state.StopTileCycling();

            Assert.Equal(1, selected);
            // Three Modified calls against one selection change: the test name counts the
            // selection, the start of cycling and its stop as one report each.
            Assert.Equal(3, modified);
            Assert.False(state.IsContentCycling);
            // Nothing here sets a timestamp, so it stays null.
            Assert.Null(state.Timestamp);
        }
    }
}
