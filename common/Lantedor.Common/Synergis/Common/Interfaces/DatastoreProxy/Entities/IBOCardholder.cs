using Lantedor.Synergis.Common.Enumerations;
using System.Collections.Generic;
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A person who holds credentials.</summary>
    public interface IBOCardholder : IBOEntity
    {
        // Read by 040's reports.
        string FirstName { get; set; }
        string LastName { get; set; }
        string EmailAddress { get; }
        AccessStatus AccessStatus { get; set; }
        DateTime ActivationDate { get; set; }
        DateTime ExpirationDate { get; set; }
        ExpirationMode ExpirationMode { get; set; }
        bool IsVisitor { get; }
        /// <summary>The credentials assigned to the cardholder.</summary>
        List<Guid> Credentials { get; }

        /// <summary>The id of the cardholder's picture in the Directory's file cache (category Photo); empty for none.
        /// Most callers (039's pages, 040's report columns) read it so; the picture itself is read from the cache.</summary>
        Guid Picture { get; }

        /// <summary>The permission level (threat levels let through only the levels up to theirs); int.MaxValue for none of its own.</summary>
        int AccessPermissionLevel { get; set; }

        // Written by 039's cardholder pages (the status and expiration, the inherited security clearance and
        // antipassback exemption).
        /// <summary>The days the cardholder stays active after a first use (ExpirationMode of a duration).</summary>
        int ExpirationDuration { get; set; }

        bool InheritAccessPermissionLevelFromParentGroup { get; set; }

        bool AntipassbackExemption { get; set; }

        bool AntipassbackExemptionIsInherited { get; set; }

        /// <summary>The permission level the cardholder's groups give it; null when they give none.</summary>
        int? GetParentAccessPermission();

        /// <summary>True for a cardholder that an Active Directory synchronization created (039's picture tab lets its picture be changed).</summary>
        bool IsActiveDirectoryEntity { get; }
        // Read by 039's management pages.
        /// <summary>True when the cardholder's status may be set to active (it is not active).</summary>
        bool CanActivate { get; }
        /// <summary>True when the cardholder's status may be set to inactive (it is active).</summary>
        bool CanDeactivate { get; }
        // Read by 039's drill-downs: the access rules and access point groups of the default rule of the entity and of the
        // groups it is in, and whether one of them comes to it through a group.
        void GetAllRelatedAPRulesAndAPGFromDefaultRule(ref List<Guid> rules);
        bool IsAPRuleAPGroupInherited(Guid rule);

        // Called by 039's assign card dialog and authorized locations page.
        /// <summary>Assigns the credential to the cardholder (written by the next update).</summary>
        void AddCredential(Guid credential);
        /// <summary>Takes the credential from the cardholder (written by the next update).</summary>
        void RemoveCredential(Guid credential);
        /// <summary>Adds to the list the access rules that apply to the cardholder, directly or through its groups.</summary>
        void GetAllRelatedAccessPointRules(ref List<Guid> rules);
        // The picture as an image (GetPicture) is a WPF member: Lantedor.Common.Windows declares it (CardholderPicture.cs).
    }
}
