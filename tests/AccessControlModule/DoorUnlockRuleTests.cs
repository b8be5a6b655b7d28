using System;
using Lantedor.Epsilon.ModuleAccessControl;
using Lantedor.Synergis.Common.Enumerations;
using Tests.ClientLibraries;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's door unlock (UnlockDoorCommand and the entity browser's UnlockDoorContextualAction) derives from WPF
    // types Mono cannot load, so the job is followed through the code; the rule both rest on runs here: a door is
    // offered for unlocking only when one of its access points is a door lock wired to a device.
    public class DoorUnlockRuleTests
    {
        [Fact]
        public void A_door_is_unlockable_only_through_a_lock_access_point_wired_to_a_device()
        {
            var proxy = new FakeProxy();
            var door = proxy.Add(new FakeDoor());
            var rex = proxy.Add(new FakeAccessPoint { AccessPointType = AccessPointType.Rex, Device = Guid.NewGuid() });
            var unwiredLock = proxy.Add(new FakeAccessPoint { AccessPointType = AccessPointType.DoorLock });
            door.AddChild(rex.EntityGuid);
            door.AddChild(unwiredLock.EntityGuid);
            door.AddChild(Guid.NewGuid());

            Assert.False(Helpers.DoorHasDoorLockWithDevice(proxy, door));

            unwiredLock.Device = Guid.NewGuid();
            Assert.True(Helpers.DoorHasDoorLockWithDevice(proxy, door));
        }
    }
}
