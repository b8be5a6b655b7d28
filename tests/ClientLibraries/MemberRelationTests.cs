/*
 * Checks which child entities the drag/drop relation managers from EntityRelation.GetManager
 * accept, and what adding, copying and moving do to the fake entities' child lists. A move is an
 * AddChild on the target followed by a RemoveChild on the source that names the target.
 */
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.EntityRelations;
using Xunit;

namespace Tests.ClientLibraries
{
    // The relations 049's drag/drop manager registers for access points, groups, devices, user groups and cardholders.
    public class MemberRelationTests
    {
        [Fact]
        public void Credential_moves_between_cardholders_but_is_never_copied()
        {
            var ws = new FakeWorkspace(new FakeProxy());
            // The cast shows that the manager returned for cardholders is the hierarchical
            // cardholder relation.
            var relation = (CardholderHierarchicalRelation)EntityRelation.GetManager(EntityType.Cardholder, ws);
            var from = new FakeEntity(EntityType.Cardholder);
            var to = new FakeEntity(EntityType.Cardholder);
            var credential = new FakeEntity(EntityType.Credential);
            Assert.True(relation.AddChild(from, credential, null));

            Assert.True(relation.SupportsAdd(to, credential));
            // Copying a credential is refused for any cardholder, here checked with an empty guid.
            // A camera is not accepted as a cardholder child at all.
            Assert.False(relation.SupportsCopy(to, credential, Guid.Empty));
            Assert.False(relation.SupportsAdd(to, new FakeCamera()));
            Assert.True(relation.AddChild(to, credential, null));
            // Removing from the source while naming the target completes the move, so the
            // credential ends up under the target only.
            Assert.True(relation.RemoveChild(from, credential, to, null, null));
            Assert.Empty(from.Children);
            Assert.Equal(new[] { credential.EntityGuid }, to.Children);
            Assert.False(relation.RemoveChild(to, credential, to, null, null)); // moved onto itself: it stays
            Assert.Single(to.Children);
        }

        [Fact]
        public void User_groups_take_users_and_groups_and_access_points_take_cameras()
        {
            var ws = new FakeWorkspace(new FakeProxy());
            var groups = EntityRelation.GetManager(EntityType.UserGroup, ws);
            var group = new FakeEntity(EntityType.UserGroup);
            Assert.True(groups.SupportsAdd(group, new FakeUser()));
            Assert.True(groups.SupportsAdd(group, new FakeEntity(EntityType.UserGroup)));
            Assert.False(groups.SupportsAdd(group, new FakeEntity(EntityType.Cardholder)));
            // A user is accepted only under a user group, so adding it to a cardholder group
            // returns false.
            Assert.False(groups.AddChild(new FakeEntity(EntityType.CardholderGroup), new FakeUser(), null)); // wrong parent type

            var points = EntityRelation.GetManager(EntityType.AccessPoint, ws);
            var point = new FakeAccessPoint();
            var camera = new FakeCamera();
            var partition = new FakePartition();
            // The partition argument receives the camera too, so it ends up both in the access
            // point's cameras and among the partition's children.
            Assert.True(points.AddChild(point, camera, partition));
            Assert.Equal(new[] { camera.EntityGuid }, point.Cameras);
            Assert.Equal(new[] { camera.EntityGuid }, partition.Children);
            Assert.False(points.SupportsAdd(point, new FakeDoor()));
            // Elevators are handled by the access-point group relation rather than a manager of
            // their own.
            Assert.IsType<AccessPointGroupHierarchicalRelation>(EntityRelation.GetManager(EntityType.Elevator, ws));
        }
    }
}
