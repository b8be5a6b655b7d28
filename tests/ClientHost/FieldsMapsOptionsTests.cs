using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClientHost;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.VideoSurveillance.Module.Options;
using Lantedor.Windows.Data.Reflection;
using Xunit;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Tests.ClientHost
{
    // A page of the test module that is not discoverable, as 043's staging page is.
    [Discoverable(false)]
    [Task("{6f1c2a3b-0d4e-4f5a-9b6c-7d8e9f0a1b06}", 6, "{6f1c2a3b-0d4e-4f5a-9b6c-7d8e9f0a1b00}", null, null, 6, false)]
    public sealed class HiddenTaskPage { }

    // (047's MapHost and the host's map page are WPF controls, which Mono cannot load: the map task is followed through the code.)
    [Collection("FeatureAvailabilityManager")]
    public class FieldsMapsOptionsTests
    {
        [Fact]
        public void A_door_is_built_from_its_id_under_the_key_its_content_reads()
        {
            var workspace = ClientHostTests.Start();
            var modules = ModuleLoader.Load(workspace, new[] { typeof(Module).Assembly }, TextWriter.Null);
            var service = new TileContentBuilderService(workspace);
            service.Add(modules);

            Guid door = new Guid("c4e92b17-3f8a-4d61-b0a5-6e2d7c9f1a14");
            Assert.Null(service.Build(door));
            Assert.Equal(door, ((FieldsCollection)NotingBuilder.Input).GetValueOrDefault<Guid>("AccessPointGroupGuid"));
        }

        // (PageService holds the tasks, whose class has a WPF image field, which Mono cannot load: FindTask, which asks
        // UnlistedTaskTypes once the listed tasks name none, is followed through the code.)
        [Fact]
        public void A_page_that_is_not_discoverable_is_found_among_the_unlisted_tasks_and_not_listed()
        {
            var workspace = ClientHostTests.Start();
            var modules = ModuleLoader.Load(workspace, new[] { typeof(Module).Assembly }, TextWriter.Null);

            Assert.Equal(new[] { typeof(HiddenTaskPage) }, PageService.UnlistedTaskTypes(modules, ApplicationType.SecurityDesk));
            Assert.DoesNotContain(typeof(HiddenTaskPage), PageService.TaskTypes(modules, ApplicationType.SecurityDesk));
        }

        [Fact]
        public void A_modules_options_saved_with_a_list_are_read_back_at_the_next_start()
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lantedor", "Options", "VideoUnitEnrollmentOptionsExtension.xml");
            File.Delete(file);
            try
            {
                var workspace = ClientHostTests.Start();
                workspace.AddOptions(new[] { typeof(VideoUnitEnrollmentOptionsExtension) });
                var options = workspace.Options["VideoUnitEnrollment"];
                options["ManualAddUnitSchemeLessStreamUris"] = new List<string> { "127.0.0.1/live", "127.0.0.1/second" };
                options["ManualAddUnitFromCommandPort"] = 8080;
                workspace.Options.Save();

                var next = ClientHostTests.Start();
                next.AddOptions(new[] { typeof(VideoUnitEnrollmentOptionsExtension) });
                var read = next.Options.Get<VideoUnitEnrollmentOptionsExtension>();
                Assert.Equal(new[] { "127.0.0.1/live", "127.0.0.1/second" }, (List<string>)read["ManualAddUnitSchemeLessStreamUris"]);
                Assert.Equal(8080, read["ManualAddUnitFromCommandPort"]);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
