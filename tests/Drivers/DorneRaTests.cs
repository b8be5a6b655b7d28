/*
 * Runs the client program's jobs (services, events, lights, setlight) against a local
 * DorneRaCamera and checks two things: the text the program writes, and the sequence of
 * web-service operations the camera records in Calls. StartCamera and Run are shared by almost
 * every test. Run puts the address, the chosen port and the credentials root/pass in front of the
 * job words, captures the output in a StringWriter and hands the exit code back through an out
 * parameter. One test drives the proxy directly so that two requests for the same unit can
 * overlap. Failure paths are provoked by changing the camera's state (Password, Services,
 * TopicSet) before the job runs.
 */
using System.IO;
using System.Linq;
using System.Net;
using Devices;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// The jobs of 057 DorneRa (the COM helper for a camera's VAPIX web services), run the way its
    /// native caller runs them (examples/DorneRaClient: AxisWSClientProxy created by type, callbacks
    /// sunk by name) against the DorneRaCamera stand-in, with HTTP Digest credentials.
    /// </summary>
    public class DorneRaTests
    {
        private static DorneRaCamera StartCamera()
        {
            var camera = new DorneRaCamera();
            // Port 0 lets the system pick a free port, which is read back through camera.Port, so
            // separate tests never clash over a fixed port.
            camera.Start(IPAddress.Loopback, new[] { 0 });
            return camera;
        }

        private static string Run(DorneRaCamera camera, out int exitCode, params string[] job)
        {
            var output = new StringWriter();
            exitCode = DorneRaClient.Program.Run(new[] { "127.0.0.1", camera.Port.ToString(), "root", "pass" }.Concat(job).ToArray(), output);
            return output.ToString();
        }

        [Fact]
        public void Services_job_lists_the_web_services_the_entry_service_reports()
        {
            using (var camera = StartCamera())
            {
                int rc;
                var output = Run(camera, out rc, "services");
                Assert.Equal(0, rc);
                Assert.Contains("OnSupportedServicesReceived success=True message=1 services=E_AXISWEBSERVICE_ENTRY_SERVICE,E_AXISWEBSERVICE_EVENT_SERVICE,E_AXISWEBSERVICE_LIGHT_SERVICE", output);
                // Calls lists, in order, each operation the camera served after authenticating;
                // the services job needs only GetServices.
                Assert.Equal(new[] { "GetServices" }, camera.Calls);
            }
        }

        [Fact]
        public void Events_job_returns_the_asked_topics_as_application_events_xml()
        {
            using (var camera = StartCamera())
            {
                int rc;
                var output = Run(camera, out rc, "events", "tnsaxis:CameraApplicationPlatform");
                Assert.Equal(0, rc);
                Assert.Contains("OnSupportedEventsReceived success=True", output);
                Assert.Contains("<Applications Name=\"VMD\" NiceName=\"Video Motion Detection\" Namespace=\"tnsaxis:CameraApplicationPlatform/tnsaxis:VMD\"", output);
                Assert.Contains("Namespace=\"tnsaxis:CameraApplicationPlatform/tnsaxis:VMD/Camera1Profile1\" IsEnabled=\"true\" IsStateful=\"true\" StateName=\"active\"", output);
                // Only topics under the asked namespace are returned, so a topic from another root
                // must not appear.
                Assert.DoesNotContain("tns1:Device", output);
                Assert.Equal(new[] { "GetServices", "GetEventInstances" }, camera.Calls);
            }
        }

        [Fact]
        public void Events_job_skips_a_field_without_a_name()
        {
            using (var camera = StartCamera())
            {
                // Removes the Name attribute of the last SimpleItemInstance before the job runs.
                // The job must still succeed and still list the profile's namespace, so the
                // unnamed field is dropped rather than failing the whole reply.
                camera.TopicSet.Descendants(DorneRaCamera.Aev + "SimpleItemInstance").Last().Attribute("Name").Remove();
                int rc;
                var output = Run(camera, out rc, "events", "tnsaxis:CameraApplicationPlatform");
                Assert.Equal(0, rc);
                Assert.Contains("Namespace=\"tnsaxis:CameraApplicationPlatform/tnsaxis:VMD/Camera1Profile1\"", output);
            }
        }

        [Fact]
        public void A_second_lights_request_for_a_unit_is_not_failed_when_the_first_one_ends()
        {
            using (var camera = StartCamera())
            {
                // The proxy is used here instead of Run so that two requests with the same
                // UnitGuid can be in flight at once.
                var proxy = new DorneRa.AxisWSClientProxy { TransactionTimeout = 30000 };
                var replies = new System.Collections.Concurrent.BlockingCollection<string>();
                // Each reply is recorded as messageId=success, so the loop below can pick out the
                // reply to request 2 among any earlier ones.
                proxy.OnSupportedLightsReceived += (ok, context, lights) => replies.Add(context.MessageId + "=" + ok);
                var unit = System.Guid.NewGuid();
                foreach (ushort id in new ushort[] { 1, 2 })
                {
                    // The second request starts while the first one is at the camera.
                    System.Threading.SpinWait.SpinUntil(() => camera.Calls.Count >= id - 1, 30000);
                    // For id 1 the wait is met at once (Calls.Count >= 0). For id 2 it waits until
                    // the camera has served one call, so request 2 goes out while request 1 is
                    // still being handled.
                    proxy.GetSupportedLightsAsync(new DorneRa.RequestContext { UnitGuid = unit, MessageId = id, ConnectionInfo = new DorneRa.ConnectionInfo
                        { IpAddress = "127.0.0.1", Port = (ushort)camera.Port, UserName = "root", Password = "pass", IsUsingDigest = true } });
                }
                string reply;
                // Takes replies until the one for message 2 arrives, failing if any single take
                // waits 60000 ms without a reply; the reply to message 1 may come first and is
                // skipped.
                do Assert.True(replies.TryTake(out reply, 60000)); while (!reply.StartsWith("2="));
                // Request 2 must succeed even though request 1 for the same unit finished while it
                // was pending.
                Assert.Equal("2=True", reply);
            }
        }

        [Fact]
        public void Lights_job_reports_the_ir_light_flag()
        {
            using (var camera = StartCamera())
            {
                int rc;
                var output = Run(camera, out rc, "lights");
                Assert.Equal(0, rc);
                // message=1 and lights=1 show how the job prints its request id and the IR light
                // it found in GetLightInformation.
                Assert.Contains("OnSupportedLightsReceived success=True message=1 lights=1", output);
                Assert.Equal(new[] { "GetServices", "GetLightInformation" }, camera.Calls);
            }
        }

        [Fact]
        public void SetLight_job_switches_the_ir_light_on_off_and_back_to_day_night_sync()
        {
            using (var camera = StartCamera())
            {
                // Keeps a reference to the camera's first light so its On and Synchronize state
                // can be checked after each job.
                var light = camera.Lights[0];
                int rc;
                // The first setlight argument selects the action. 0 turns day/night sync off and
                // then activates the light, as the four recorded calls show.
                Assert.Contains("OnSetLightReceived success=True", Run(camera, out rc, "setlight", "0", "1"));
                Assert.True(light.On);
                Assert.False(light.Synchronize);
                Assert.Equal(new[] { "GetServices", "GetLightInformation", "SetLightSynchronizeDayNightMode", "ActivateLight" }, camera.Calls);

                // Action 1 only deactivates the light, which is the last call recorded.
                Assert.Contains("OnSetLightReceived success=True", Run(camera, out rc, "setlight", "1", "1"));
                Assert.False(light.On);
                Assert.Equal("DeactivateLight", camera.Calls.Last());

                // Action 2 reads the current day/night sync setting and then writes it back on, so
                // the last two calls are the get followed by the set.
                Assert.Contains("OnSetLightReceived success=True", Run(camera, out rc, "setlight", "2", "1"));
                Assert.True(light.Synchronize);
                Assert.Equal(new[] { "GetLightSynchronizeDayNightMode", "SetLightSynchronizeDayNightMode" }, camera.Calls.Skip(camera.Calls.Count - 2));
            }
        }

        [Fact]
        public void A_wrong_password_fails_the_call()
        {
            using (var camera = StartCamera())
            {
                // With a different password the Digest check fails before any operation is
                // recorded. Calls stays empty, the job prints services=- and exits with 1.
                camera.Password = "other";
                int rc;
                var output = Run(camera, out rc, "services");
                Assert.Equal(1, rc);
                Assert.Contains("OnSupportedServicesReceived success=False message=1 services=-", output);
                Assert.Empty(camera.Calls);
            }
        }

        [Fact]
        public void A_camera_without_an_event_service_releases_the_caller_after_the_transaction_timeout()
        {
            using (var camera = StartCamera())
            {
                // Without the event namespace in Services, the events job cannot complete. With
                // timeout=1000 the pending transaction must end with a failed callback instead of
                // holding the caller.
                camera.Services.Remove(DorneRaCamera.Aev.NamespaceName);
                int rc;
                var output = Run(camera, out rc, "events", "tnsaxis:CameraApplicationPlatform", "timeout=1000");
                Assert.Equal(1, rc);
                Assert.Contains("OnSupportedEventsReceived success=False message=-", output);
            }
        }
    }
}
