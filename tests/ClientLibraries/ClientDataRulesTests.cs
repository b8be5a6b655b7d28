/*
 * Exercises client library rules against the in-memory proxy and workspace of ClientFakes. It
 * covers feature availability through the process-wide manager, the add, move and copy rules of
 * the hierarchical entity relations, and private and public user tasks kept in the user's layouts.
 * Each test steers the answers by editing public fields of those types: the licence on the system
 * configuration, the workspace's denied privileges, the proxy's no-access set and its logged-on
 * flag. The feature tests call Start before setting a licence, because Start both rebinds the
 * shared manager and clears what it cached.
 */
using System;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Common.XmlBusinessObjects.User;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.EntityRelations;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Tasks;
using Xunit;

namespace Tests.ClientLibraries
{
    // 050: feature availability by licence item and stored toggle (the manager is one per process).
    [Collection("FeatureAvailabilityManager")]
    public class FeatureAvailabilityTests : IDisposable
    {
        /// <summary>
        /// The workspace most recently made by Start; when a test calls Start twice, Dispose
        /// disconnects only the last one.
        /// </summary>
        FakeWorkspace m_workspace;

        // The licences set here are dropped again for the tests that share the manager after these.
        public void Dispose() => m_workspace?.Disconnect();

        /// <summary>
        /// Every call returns the same singleton, bound to a new workspace on the given proxy, with
        /// the two toggles it sets switched on so that only the licence and privileges decide.
        /// </summary>
        FeatureAvailabilityManager Start(FakeProxy proxy, out FakeWorkspace workspace)
        {
            workspace = m_workspace = new FakeWorkspace(proxy);
            var manager = FeatureAvailabilityManager.Instance;
            manager.Initialize(workspace);
            manager.InitializeFeatures(); // seeds the toggles, as the host's logon does
            workspace.Disconnect(); // drops a licence cached by an earlier test
            manager.ChangeAvailability(FeaturesGuid.OMNICAST, true);
            manager.ChangeAvailability(FeaturesGuid.SYNERGIS, true);
            return manager;
        }

        [Fact]
        public void Licence_items_gate_features_once_logged_on()
        {
            var proxy = new FakeProxy();
            // The discard drops the workspace, but Start still records it for Dispose.
            var manager = Start(proxy, out _);

            proxy.Configuration.License = new TLicenseInfo(); // licenses nothing
            Assert.False(manager.IsAvailable(FeaturesGuid.OMNICAST));
            Assert.False(manager.IsAvailable(FeaturesGuid.SYNERGIS));
            Assert.False(manager.IsAvailable(FeaturesGuid.ACTIVE_DIRECTORY));

            var licensed = new TLicenseInfo { OmnicastFeaturesEnabled = true, iNumOfActiveDirectories = 1 };
            // Calling Start again before swapping the licence clears what the checks above cached,
            // so manager2, the same instance as manager, reads the new licence.
            var manager2 = Start(proxy, out _);
            proxy.Configuration.License = licensed;
            Assert.True(manager2.IsAvailable(FeaturesGuid.OMNICAST));
            // Setting iNumOfActiveDirectories to 1 is enough for this feature; the licence leaves
            // the other feature's flag unset, so that feature stays off next although its toggle
            // is on.
            Assert.True(manager2.IsAvailable(FeaturesGuid.ACTIVE_DIRECTORY));
            Assert.False(manager2.IsAvailable(FeaturesGuid.SYNERGIS));
            Assert.False(manager2.IsAvailable(FeaturesGuid.OMNICAST, FeaturesGuid.SYNERGIS)); // all must hold
        }

        [Fact]
        public void Stored_toggle_turns_a_licensed_feature_off()
        {
            var proxy = new FakeProxy();
            var manager = Start(proxy, out _);
            proxy.Configuration.License = new TLicenseInfo { OmnicastFeaturesEnabled = true };

            // A toggle turned off wins over the licence, and HasChanged then reports the change.
            manager.ChangeAvailability(FeaturesGuid.OMNICAST, false);
            Assert.False(manager.IsAvailable(FeaturesGuid.OMNICAST));
            Assert.True(manager.HasChanged);
            manager.ChangeAvailability(FeaturesGuid.OMNICAST, true);
            Assert.True(manager.IsAvailable(FeaturesGuid.OMNICAST));
        }

        [Fact]
        public void Privileges_and_member_attributes_gate_features()
        {
            var proxy = new FakeProxy();
            var manager = Start(proxy, out var workspace);
            proxy.Configuration.License = new TLicenseInfo { fMacro = true };
            Assert.True(manager.IsAvailable(FeaturesGuid.MACRO));
            // Denied feeds FakeWorkspace.HasPrivileges, so denying ExecuteMacros hides the
            // licensed macro feature.
            workspace.Denied.Add(Privilege.ExecuteMacros);
            Assert.False(manager.IsAvailable(FeaturesGuid.MACRO));

            proxy.Configuration.License = new TLicenseInfo();
            // The new workspace comes with an empty Denied set; manager is still the same
            // singleton, so the type checks below run against the empty licence.
            Start(proxy, out _);
            // VideoOnly carries an attribute that names a feature the empty licence does not
            // grant; the test class carries no such attribute and is available.
            Assert.False(manager.IsAvailable(typeof(VideoOnly)));
            Assert.True(manager.IsAvailable(typeof(FeatureAvailabilityTests)));
        }

        /// <summary>
        /// A private nested type used only as the argument of the attribute-based availability
        /// check.
        /// </summary>
        [FeatureAvailability(FeaturesGuid.OMNICAST)]
        class VideoOnly { }
    }


    // 050: hierarchical move/copy rules of the entity trees.
    public class EntityRelationTests
    {
        [Fact]
        public void Child_types_each_parent_takes()
        {
            var proxy = new FakeProxy();
            var ws = new FakeWorkspace(proxy);
            var area = new FakeArea();
            // Each relation is asked whether its parent accepts the child's entity type; a
            // FakeEntity built with a bare type covers the types that have no class of their own
            // here.
            Assert.True(new AreaHierarchicalRelation(ws).SupportsAdd(area, new FakeDoor()));
            Assert.True(new AreaHierarchicalRelation(ws).SupportsAdd(area, new FakeCamera()));
            Assert.False(new AreaHierarchicalRelation(ws).SupportsAdd(area, new FakeEntity(EntityType.Cardholder)));
            Assert.False(new CardholderGroupHierarchicalRelation(ws).SupportsAdd(new FakeEntity(EntityType.CardholderGroup), new FakeCamera()));
            Assert.True(new CardholderGroupHierarchicalRelation(ws).SupportsAdd(new FakeEntity(EntityType.CardholderGroup), new FakeEntity(EntityType.Cardholder)));
            Assert.True(new PartitionHierarchicalRelation(ws).SupportsAdd(new FakePartition(), new FakeDoor()));
            Assert.False(new PartitionHierarchicalRelation(ws).SupportsAdd(new FakePartition(), new FakeEntity(EntityType.User)));
        }

        [Fact]
        public void Cycles_access_shared_and_system_partition_refuse_moves_and_copies()
        {
            var proxy = new FakeProxy();
            var ws = new FakeWorkspace(proxy);
            var parent = new FakeArea();
            var child = new FakeArea();
            // GetAllHierarchicalParents returns Ancestors, so putting the child's guid there makes
            // the child an ancestor of the would-be parent.
            parent.Ancestors.Add(child.EntityGuid);
            Assert.False(new AreaHierarchicalRelation(ws).SupportsAdd(parent, child)); // an area under its own descendant
            var door = new FakeDoor();
            // NoAccess makes the proxy report insufficient access levels on the door, and the
            // relation refuses the add.
            proxy.NoAccess.Add(door.EntityGuid);
            Assert.False(new AreaHierarchicalRelation(ws).SupportsAdd(new FakeArea(), door));
            Assert.False(new AreaHierarchicalRelation(ws).SupportsAdd(new FakeArea { Shared = true }, new FakeCamera()));

            var partitions = new PartitionHierarchicalRelation(ws);
            // The system partition is refused as a parent; FakePartition keeps the id it is given,
            // so its guid matches Guids.SystemPartition.
            Assert.False(partitions.SupportsAdd(new FakePartition(Guids.SystemPartition), new FakeCamera()));
            var inSystem = new FakeCamera();
            inSystem.Partitions.Add(Guids.SystemPartition);
            // An entity already in the system partition cannot be copied, while a camera with no
            // partitions can.
            Assert.False(partitions.SupportsCopy(new FakePartition(), inSystem, Guid.Empty));
            Assert.True(partitions.SupportsCopy(new FakePartition(), new FakeCamera(), Guid.Empty));
            Assert.False(new NetworkHierarchicalRelation(ws).SupportsCopy(new FakeEntity(EntityType.Network), new FakeEntity(EntityType.Server), Guid.Empty));
        }

        [Fact]
        public void Camera_moves_between_doors_through_their_access_points()
        {
            var proxy = new FakeProxy();
            var ws = new FakeWorkspace(proxy);
            var doors = new DoorHierarchicalRelation(ws);
            var from = new FakeDoor();
            var to = new FakeDoor();
            var camera = new FakeCamera();
            var partition = new FakePartition();

            // AddChild places the camera on the door's entrance access point, the first side
            // FetchDoorSides returns, and also adds it to the partition's Children.
            Assert.True(doors.AddChild(from, camera, partition));
            Assert.Contains(camera.EntityGuid, from.Entrance.Cameras);
            Assert.Contains(camera.EntityGuid, partition.Children);

            Assert.True(doors.AddChild(to, camera, null));
            // RemoveChild is given the destination door and two partitions, here the same one.
            Assert.True(doors.RemoveChild(from, camera, to, partition, partition));
            Assert.DoesNotContain(camera.EntityGuid, from.Entrance.Cameras);
            Assert.Contains(camera.EntityGuid, partition.Children); // same partition: membership kept
            // The door relation refuses an area as the parent.
            Assert.False(doors.AddChild(new FakeArea(), camera, null));
        }
    }

    // 050: a saved (private) user task created, renamed, deleted in the user's layouts.
    public class UserTaskTests
    {
        [Fact]
        public void Private_task_lives_in_the_user_layouts()
        {
            var proxy = new FakeProxy();
            var helper = new UserTaskHelper(new FakeWorkspace(proxy));
            var type = Guid.NewGuid();

            // Guid.Empty as the partition, with true, creates a private task, which is stored in
            // the user's layouts.
            var task = helper.CreateTask("Lobby", type, "<ctx/>", Guid.Empty, true);
            Assert.NotNull(task);
            Assert.Equal("Lobby", helper.GetTask(task.Guid).Name);

            Assert.True(helper.RenameTask(task.Guid, "Lobby east"));
            // An empty name is refused and the previous name stays, as the next line reads back.
            Assert.False(helper.RenameTask(task.Guid, ""));
            // Reading the raw XmlLayouts of the proxy's user shows that the rename was written
            // through and is not only held by the helper.
            Assert.Equal("Lobby east", UserLayouts.Deserialize(proxy.User.XmlLayouts).PrivateTasks[0].Name);
            Assert.True(helper.SaveTask(task.Guid, "<ctx2/>"));
            Assert.Equal("<ctx2/>", helper.GetTask(task.Guid).Context);

            Assert.True(helper.DeleteTask(task.Guid));
            Assert.Null(helper.GetTask(task.Guid));
            // A second delete finds nothing and returns false.
            Assert.False(helper.DeleteTask(task.Guid));
            // An unknown task id yields UserTaskScope.None.
            Assert.Equal(UserTaskScope.None, helper.GetScope(Guid.Empty));
        }

        [Fact]
        public void Public_task_needs_an_existing_partition_and_a_logon()
        {
            var proxy = new FakeProxy();
            var helper = new UserTaskHelper(new FakeWorkspace(proxy));
            // Guid.NewGuid names no entity in the proxy, so the public task has no partition to
            // live in and nothing is created.
            Assert.Null(helper.CreateTask("Public", Guid.NewGuid(), "", Guid.NewGuid(), false));
            // With LoggedOnValue false, the proxy reports itself logged off, and even a private
            // task is refused.
            proxy.LoggedOnValue = false;
            Assert.Null(helper.CreateTask("Private", Guid.NewGuid(), "", Guid.Empty, true));
        }
    }
}
