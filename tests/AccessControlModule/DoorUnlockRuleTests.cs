using System;
using System.IO;
using Lantedor.Directory.StandIn;
using Lantedor.Epsilon.ModuleAccessControl;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's door unlock (UnlockDoorCommand and the entity browser's UnlockDoorContextualAction) derives from WPF
    // types Mono cannot load, so the job is followed through the code; the rule both rest on runs here, on the client
    // host's door: a door is offered for unlocking only when one of its access points is a door lock wired to a device.
    public class DoorUnlockRuleTests
    {
        [Fact]
        public void A_door_is_unlockable_only_through_a_lock_access_point_wired_to_a_device()
        {
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"));
            var proxy = directory.Connect(ApplicationType.SecurityDesk);
            Assert.True(proxy.Logon("operator", "operator"));
            var door = proxy.GetEntity<IBODoor>(new Guid("c4e92b17-3f8a-4d61-b0a5-6e2d7c9f1a14"));

            Assert.True(Helpers.DoorHasDoorLockWithDevice(proxy, door));

            // The door's side reader stays wired; the lock alone decides.
            door.DoorLock.Device = Guid.Empty;
            Assert.False(Helpers.DoorHasDoorLockWithDevice(proxy, door));
        }
    }
}
