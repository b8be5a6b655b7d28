using System.Collections.Generic;
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A group of cardholders.</summary>
    public interface IBOCardholderGroup : IBOEntity
    {
        /// <summary>Adds the groups under this one, at every depth.</summary>
        void GetAllChildren(ISet<Guid> children);

        /// <summary>The permission level (threat levels let through only the levels up to theirs); int.MaxValue for none of its own.</summary>
        int AccessPermissionLevel { get; set; }

        // Read and written by 039's cardholder group tab.
        bool IsVisitorGroup { get; set; }
        /// <summary>The address the group's members are reached at; empty for none.</summary>
        string EmailAddress { get; set; }
        /// <summary>True when the group's members are exempted from antipassback.</summary>
        bool AntipassbackExemption { get; set; }
        /// <summary>True when the group takes its antipassback exemption from its parent group.</summary>
        bool AntipassbackExemptionIsInherited { get; set; }
        /// <summary>True when the group takes its permission level from its parent group.</summary>
        bool InheritAccessPermissionLevelFromParentGroup { get; set; }
        /// <summary>The antipassback exemption the group would inherit (its nearest parent's); null when it has no parent.</summary>
        bool? GetAntipassbackExemptionInherited();
        /// <summary>The permission level the group would inherit (its nearest parent's); null when it has no parent.</summary>
        int? GetParentAccessPermission();
        bool IsImportedFromExternalSystem { get; }
        /// <summary>True when a shared group's local settings override the shared ones (it may not be changed here then).</summary>
        bool SharedOverride { get; }
        // Read by 039's drill-downs: the access rules and access point groups of the default rule of the entity and of the
        // groups it is in, and whether one of them comes to it through a group.
        void GetAllRelatedAPRulesAndAPGFromDefaultRule(ref List<Guid> rules);
        bool IsAPRuleAPGroupInherited(Guid rule);
    }
}
