/*
 * Builds cardholders and cardholder groups in a fake Directory and calls the provider's non-public
 * GetChildren by reflection with a mixed list of Guids. It then checks the cardholders returned:
 * members of nested groups are reached, a cardholder in two groups comes only once, and groups and
 * unknown Guids are left out. Two groups that hold each other still give a result that ends. The
 * proxy records the load queries the provider sends.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Lantedor.Epsilon.ModuleAccessControl.CopyConfig.Providers;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Tests.ClientLibraries;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's copy-configuration provider of cardholders: a configuration copied to cardholder groups reaches their
    // members, through nested groups. The copy-configuration tool that calls the provider's GetChildren is not in the
    // checkout, so the test calls it as that tool would.
    public class CopyConfigJobTests
    {
        /// <summary>
        /// Members given to the constructor become the group's Children, the only part of the group
        /// the tests rely on; the other members return fixed defaults.
        /// </summary>
        class FakeCardholderGroup : FakeEntity, IBOCardholderGroup
        {
            public FakeCardholderGroup(params Guid[] members) : base(EntityType.CardholderGroup) { Children.AddRange(members); }
            public int AccessPermissionLevel { get; set; }
            public bool IsVisitorGroup { get; set; }
            public string EmailAddress { get; set; }
            public bool AntipassbackExemption { get; set; }
            public bool AntipassbackExemptionIsInherited { get; set; }
            public bool InheritAccessPermissionLevelFromParentGroup { get; set; }
            public bool? GetAntipassbackExemptionInherited() => null;
            public int? GetParentAccessPermission() => null;
            public bool SharedOverride => false;
            public void GetAllRelatedAPRulesAndAPGFromDefaultRule(ref List<Guid> rules) { }
            public bool IsAPRuleAPGroupInherited(Guid rule) => false;
        }

        // A Directory connection that takes the provider's load query of the groups.
        class LoadingProxy : FakeProxy, IEntityManager
        {
            public readonly List<EntityQuery> Queries = new List<EntityQuery>();
            /// <summary>
            /// Because LoadingProxy lists IEntityManager again, calls to the interface's
            /// EntityQuery reach this method, which only records the query.
            /// </summary>
            public new void EntityQuery(EntityQuery query) => Queries.Add(query);
        }

        [Fact]
        public void A_copy_to_cardholder_groups_reaches_the_members_of_nested_groups_once_each()
        {
            var proxy = new LoadingProxy();
            Guid Cardholder() => proxy.Add(new FakeEntity(EntityType.Cardholder)).EntityGuid;
            Guid alice = Cardholder(), bob = Cardholder(), carol = Cardholder();
            // inner holds carol, outer holds bob and inner, and other holds bob again, so bob can
            // be reached twice and carol only through nesting.
            var inner = proxy.Add(new FakeCardholderGroup(carol));
            var outer = proxy.Add(new FakeCardholderGroup(bob, inner.EntityGuid));
            var other = proxy.Add(new FakeCardholderGroup(bob));

            var getChildren = typeof(CopyConfigCardholderProvider).GetMethod("GetChildren", BindingFlags.Instance | BindingFlags.NonPublic);
            // The input is alice directly, outer, other and a Guid that is in no proxy; the
            // expected result is alice, bob and carol in that order, each once.
            var children = (IList<Guid>)getChildren.Invoke(new CopyConfigCardholderProvider(), new object[] { proxy, new List<Guid> { alice, outer.EntityGuid, other.EntityGuid, Guid.NewGuid() } });

            Assert.Equal(new List<Guid> { alice, bob, carol }, children);
            Assert.Equal(2, proxy.Queries.Count);
        }

        [Fact]
        public void A_copy_to_cardholder_groups_that_hold_each_other_ends_with_their_members()
        {
            var proxy = new LoadingProxy();
            var alice = proxy.Add(new FakeEntity(EntityType.Cardholder)).EntityGuid;
            var first = proxy.Add(new FakeCardholderGroup(alice));
            var second = proxy.Add(new FakeCardholderGroup(first.EntityGuid));
            // This makes a cycle: first holds second, which holds first.
            first.Children.Add(second.EntityGuid);

            var getChildren = typeof(CopyConfigCardholderProvider).GetMethod("GetChildren", BindingFlags.Instance | BindingFlags.NonPublic);
            var children = (IList<Guid>)getChildren.Invoke(new CopyConfigCardholderProvider(), new object[] { proxy, new List<Guid> { first.EntityGuid } });

            // Only alice is expected: the walk stops despite the cycle and returns no group.
            Assert.Equal(new List<Guid> { alice }, children);
        }
    }
}
