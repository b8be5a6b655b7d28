using System;
using System.IO;
using ClientHost;
using Lantedor.Directory.StandIn;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Xunit;

namespace Tests.AccessControlModule
{
    // The module's start: the host gates 039's Module by its [FeatureAvailability] (the access-control feature). With
    // that feature switched on, as a configured system has it, 050's helper still reads the system's licence, which
    // licenses nothing here, so the module stays out.
    [Collection("FeatureAvailabilityManager")]
    public class AccessControlModuleStartTests
    {
        [Fact]
        public void Module_stays_out_while_the_system_licence_does_not_allow_access_control()
        {
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"));
            var proxy = directory.Connect(ApplicationType.SecurityDesk);
            var workspace = new ClientWorkspace(proxy, ApplicationType.SecurityDesk);
            Assert.True(proxy.Logon("operator", "operator"));
            var manager = FeatureAvailabilityManager.Instance;
            manager.Initialize(workspace);
            manager.InitializeFeatures();
            manager.ChangeAvailability(FeaturesGuid.SYNERGIS, true);

            Assert.False(manager.IsAvailable(typeof(Lantedor.Epsilon.ModuleAccessControl.Module)));
        }
    }
}
