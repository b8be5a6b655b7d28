/*
 * Loads the PTZ manager library into the server host with the 055.xml Directory file, hosts
 * RemotePtzDataProxy as a service, and points the PTZ agent at it by URI. It then drives two
 * operators' commands on one camera through host command lines, and reads each command's status
 * back from the ValidatePtzCommand notification the host raises.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Lantedor.Synergis.Common.Enumerations;
using Xunit;
using Host = global::ServerHost.ServerHost;

namespace Tests.ServerHost
{
    /// <summary>055's PTZ arbitration as the server host runs it: RemotePtzDataProxy hosted as a service, the agent reaching it by URI.</summary>
    public class PtzArbitrationSessionTests
    {
        [Fact]
        public void Two_operators_are_arbitrated_on_one_camera_through_the_hosted_data_proxy()
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Holds statuses from Received, which can arrive off the test thread, so ptz can block
            // until one appears.
            var statuses = new BlockingCollection<object>();
            using (var host = new Host(Path.Combine(baseDirectory, "LantedorVideoSurveillancePtzMana.dll"), Path.Combine(baseDirectory, "directories", "055.xml"), TextWriter.Null))
            {
                host.Received += (name, values) => { if (name == "ValidatePtzCommand") statuses.Add(values[3]); };
                // Runs one line and waits up to 10 s for one status, so every ptz line is expected
                // to raise exactly one notification.
                Func<string, object> ptz = line =>
                {
                    host.Execute(line);
                    object status;
                    Assert.True(statuses.TryTake(out status, 10000), line);
                    return status;
                };
                // The service must exist before the agent line points at it; the URI's last
                // segment is the service name given here.
                host.Execute("service RemotePtzDataProxy PtzDataProxy");
                host.Execute("ptzagent gspot://4a9cd00c-b47c-4a8c-bf47-ab9ab37df060/ServerHost/PtzDataProxy");

                Assert.Equal(PtzManagementCommandStatus.Ok, ptz("ptz alice LobbyPtz GotoPreset 1"));
                // The first operator's move gave an implicit hold, so the second is refused for
                // priority and not for a lock.
                Assert.Equal(PtzManagementCommandStatus.LowerPriorityThanOtherUser, ptz("ptz bob LobbyPtz GotoPreset 2"));
                Assert.Equal(PtzManagementCommandStatus.Ok, ptz("ptz alice LobbyPtz SetExplicitLock"));
                Assert.Equal(PtzManagementCommandStatus.LockedByOtherUser, ptz("ptz bob LobbyPtz GotoPreset 2"));

                // The camera's explicit lock lasts 2 s in the Directory file.
                object afterLock = null;
                // Tries once a second, at most ten times, and stops at the first Ok; each retry is
                // itself a command whose status is awaited.
                for (int i = 0; i < 10 && !PtzManagementCommandStatus.Ok.Equals(afterLock); i++)
                {
                    host.Execute("wait 1");
                    afterLock = ptz("ptz bob LobbyPtz GotoPreset 2");
                }
                Assert.Equal(PtzManagementCommandStatus.Ok, afterLock);
                // A camera id that is not in the Directory file gives CameraNotFound.
                Assert.Equal(PtzManagementCommandStatus.CameraNotFound, ptz("ptz alice " + Guid.NewGuid() + " GotoPreset 1"));
            }
        }
    }
}
