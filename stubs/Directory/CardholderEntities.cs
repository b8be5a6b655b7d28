// Part of the Directory server stand-in: the people entities the access-control client module (039) creates and reads,
// as the Directory file gives them (a credential names its cardholder: see AccessControlEntities.cs):
//   <Cardholder Id=".." Name=".." FirstName=".." LastName=".." Parents="GROUP..." AccessStatus="Active" />
//   <Visitor Id=".." Name=".." Escort="CARDHOLDER" />
//   <CardholderGroup Id=".." Name=".." AccessPermissionLevel="3" />
//   <AccessRule Id=".." Name=".." Cardholders="CARDHOLDER-OR-GROUP..." AccessPoint="ACCESSPOINT..." Schedule=".." />
//   <Badge Id=".." Name=".." Design=".." />
// Dates are in round-trip form, enumerations by name, lists of ids space separated.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Directory.StandIn
{
    /// <summary>What a cardholder and a cardholder group share: the groups above them and the rules that name them.</summary>
    public abstract class BOCardholderEntity : BOEntity
    {
        protected BOCardholderEntity(DirectoryServer server, Guid id, EntityType type) : base(server, id, type)
        {
        }

        public string EmailAddress { get { return Attribute("EmailAddress"); } set { Attributes["EmailAddress"] = value; } }
        /// <summary>The AccessPermissionLevel attribute; int.MaxValue (none of its own) when it has none.</summary>
        public int AccessPermissionLevel { get { int level; return int.TryParse(Attribute("AccessPermissionLevel"), out level) ? level : int.MaxValue; } set { Attributes["AccessPermissionLevel"] = value.ToString(); } }
        public bool InheritAccessPermissionLevelFromParentGroup { get { return Flag("InheritAccessPermissionLevelFromParentGroup"); } set { SetFlag("InheritAccessPermissionLevelFromParentGroup", value); } }
        public bool AntipassbackExemption { get { return Flag("AntipassbackExemption"); } set { SetFlag("AntipassbackExemption", value); } }
        public bool AntipassbackExemptionIsInherited { get { return Flag("AntipassbackExemptionIsInherited"); } set { SetFlag("AntipassbackExemptionIsInherited", value); } }

        /// <summary>The cardholder groups the entity is a member of: those it names as parents, and those that added it as a child.</summary>
        protected IEnumerable<BOCardholderGroup> Groups => Server.FindAll(EntityType.CardholderGroup).OfType<BOCardholderGroup>().Where(g => Parents.Contains(g.EntityGuid) || g.Children.Contains(EntityGuid));

        /// <summary>The lowest level the entity's groups give (their own, or the one their groups give them); null when they give none.</summary>
        public int? GetParentAccessPermission()
        {
            var levels = Groups.Select(g => g.InheritAccessPermissionLevelFromParentGroup ? g.GetParentAccessPermission() : g.AccessPermissionLevel)
                .Where(l => l != null && l != int.MaxValue).ToList();
            return levels.Count == 0 ? null : levels.Min();
        }

        /// <summary>The access rules and the doors (their default rules) that name the entity or one of the groups it is in.</summary>
        public void GetAllRelatedAPRulesAndAPGFromDefaultRule(ref List<Guid> rules)
        {
            var known = rules;
            var holders = Holders();
            rules.AddRange(Rules().Where(r => r.Cardholders.Any(holders.Contains)).Select(r => r.EntityGuid)
                .Concat(Server.FindAll(EntityType.Door).Where(d => d.AttributeGuids("Cardholders").Any(holders.Contains)).Select(d => d.EntityGuid))
                .Where(g => !known.Contains(g)).ToList());
        }

        /// <summary>True when the rule (or door) names one of the entity's groups and not the entity itself.</summary>
        public bool IsAPRuleAPGroupInherited(Guid rule)
        {
            var entity = Server.Find(rule);
            var named = (entity as BOAccessPointRule)?.Cardholders ?? entity?.AttributeGuids("Cardholders") ?? new List<Guid>();
            return !named.Contains(EntityGuid) && named.Any(Holders().Contains);
        }

        /// <summary>The access rules that name the entity or one of the groups it is in.</summary>
        public void GetAllRelatedAccessPointRules(ref List<Guid> rules)
        {
            var known = rules;
            var holders = Holders();
            rules.AddRange(Rules().Where(r => r.Cardholders.Any(holders.Contains)).Select(r => r.EntityGuid).Where(g => !known.Contains(g)).ToList());
        }

        /// <summary>The entity and the groups above it, at every depth.</summary>
        private List<Guid> Holders()
        {
            var holders = new List<BOCardholderEntity> { this };
            for (int i = 0; i < holders.Count; i++)
                holders.AddRange(holders[i].Groups.Where(g => !holders.Contains(g)));
            return holders.Select(h => h.EntityGuid).ToList();
        }

        private IEnumerable<BOAccessPointRule> Rules() => Server.FindAll(EntityType.AccessRule).Concat(Server.FindAll(EntityType.AccessPointRule)).OfType<BOAccessPointRule>();

        protected bool Flag(string name) => string.Equals(Attribute(name), "true", StringComparison.OrdinalIgnoreCase);
        protected void SetFlag(string name, bool value) { Attributes[name] = value ? "true" : "false"; }

        protected DateTime Date(string name, DateTime none)
        {
            return Attribute(name) == null ? none : DateTime.Parse(Attribute(name), null, System.Globalization.DateTimeStyles.RoundtripKind);
        }

        protected T Enum<T>(string name) where T : struct
        {
            T value;
            return System.Enum.TryParse(Attribute(name), out value) ? value : default(T);
        }
    }

    /// <summary>A cardholder: names, status and validity, clearance; its credentials are those that name it. The stand-in keeps
    /// no file cache, so it shows no picture.</summary>
    public class BOCardholder : BOCardholderEntity, IBOCardholder
    {
        public BOCardholder(DirectoryServer server, Guid id, EntityType type = EntityType.Cardholder) : base(server, id, type)
        {
        }

        public string FirstName { get { return Attribute("FirstName"); } set { Attributes["FirstName"] = value; } }
        public string LastName { get { return Attribute("LastName"); } set { Attributes["LastName"] = value; } }
        /// <summary>The AccessStatus attribute; Active when it has none.</summary>
        public AccessStatus AccessStatus { get { return Attribute("AccessStatus") == null ? AccessStatus.Active : Enum<AccessStatus>("AccessStatus"); } set { Attributes["AccessStatus"] = value.ToString(); } }
        /// <summary>The activation defaults to the creation, the expiration to none.</summary>
        public DateTime ActivationDate { get { return Date("ActivationDate", CreationTime); } set { Attributes["ActivationDate"] = value.ToString("o"); } }
        public DateTime ExpirationDate { get { return Date("ExpirationDate", DateTime.MinValue); } set { Attributes["ExpirationDate"] = value.ToString("o"); } }
        public ExpirationMode ExpirationMode { get { return Enum<ExpirationMode>("ExpirationMode"); } set { Attributes["ExpirationMode"] = value.ToString(); } }
        public int ExpirationDuration { get { int days; return int.TryParse(Attribute("ExpirationDuration"), out days) ? days : 0; } set { Attributes["ExpirationDuration"] = value.ToString(); } }
        public bool IsVisitor => Type == EntityType.Visitor;
        public Guid Picture => AttributeGuid("Picture");
        public bool IsActiveDirectoryEntity => Flag("IsActiveDirectoryEntity");
        public bool CanActivate => AccessStatus != AccessStatus.Active;
        public bool CanDeactivate => AccessStatus == AccessStatus.Active;

        /// <summary>The credentials that name the cardholder.</summary>
        public List<Guid> Credentials => Server.FindAll(EntityType.Credential).OfType<BOCredential>().Where(c => c.Cardholder == EntityGuid).Select(c => c.EntityGuid).ToList();

        public void AddCredential(Guid credential)
        {
            var boCredential = Server.Find(credential) as BOCredential;
            if (boCredential != null) boCredential.Cardholder = EntityGuid;
        }

        public void RemoveCredential(Guid credential)
        {
            var boCredential = Server.Find(credential) as BOCredential;
            if (boCredential != null && boCredential.Cardholder == EntityGuid) boCredential.Cardholder = Guid.Empty;
        }
    }

    /// <summary>A visitor: a cardholder with its visit (CheckinDate, CheckoutDate, Escort, MandatoryEscort attributes).</summary>
    public class BOVisitor : BOCardholder, IBOVisitor
    {
        public BOVisitor(DirectoryServer server, Guid id) : base(server, id, EntityType.Visitor)
        {
        }

        public Guid Guid => EntityGuid;
        public bool IsArchived => false;
        public IDictionary<Guid, object> CustomFields { get; } = new Dictionary<Guid, object>();
        public DateTime CheckinDate => Date("CheckinDate", DateTime.MinValue);
        public DateTime CheckoutDate => Date("CheckoutDate", DateTime.MinValue);
        public Guid Escort => AttributeGuid("Escort");
        public bool MandatoryEscort => Flag("MandatoryEscort");
    }

    public class BOCardholderGroup : BOCardholderEntity, IBOCardholderGroup
    {
        public BOCardholderGroup(DirectoryServer server, Guid id) : base(server, id, EntityType.CardholderGroup)
        {
        }

        public bool IsVisitorGroup { get { return Flag("IsVisitorGroup"); } set { SetFlag("IsVisitorGroup", value); } }
        public bool SharedOverride => false;

        /// <summary>The exemption the group's groups give; null when it is in none.</summary>
        public bool? GetAntipassbackExemptionInherited()
        {
            var groups = Groups.ToList();
            return groups.Count == 0 ? (bool?)null : groups.Any(g => g.AntipassbackExemptionIsInherited ? g.GetAntipassbackExemptionInherited() == true : g.AntipassbackExemption);
        }
    }

    /// <summary>An access rule: the cardholders and groups it names (Cardholders) on its access points, during its schedule.</summary>
    public class BOAccessPointRule : BOEntity, IBOAccessPointRule
    {
        private List<Guid> m_cardholders;

        public BOAccessPointRule(DirectoryServer server, Guid id, EntityType type) : base(server, id, type)
        {
        }

        /// <summary>The Positive attribute; a rule grants access unless it says false.</summary>
        public bool Positive { get { return !string.Equals(Attribute("Positive"), "false", StringComparison.OrdinalIgnoreCase); } set { Attributes["Positive"] = value ? "true" : "false"; } }
        public Guid Schedule { get { return AttributeGuid("Schedule"); } set { Attributes["Schedule"] = value.ToString(); } }
        public List<Guid> AccessPoint => AttributeGuids("AccessPoint");
        public List<Guid> Cardholders => m_cardholders ?? (m_cardholders = AttributeGuids("Cardholders"));
        public List<Guid> AllCardholders => GetAllCardholder(true).ToList();

        /// <summary>The cardholders the rule names; with expandGroups, the members of the groups it names too, at every depth.</summary>
        public IEnumerable<Guid> GetAllCardholder(bool expandGroups)
        {
            var all = new HashSet<Guid>(Cardholders);
            if (expandGroups)
                foreach (var group in Cardholders.Select(Server.Find).OfType<BOCardholderGroup>())
                    group.GetAllChildren(all);
            return all;
        }

        public bool AddCardholder(Guid cardholder)
        {
            if (Cardholders.Contains(cardholder)) return false;
            Cardholders.Add(cardholder);
            return true;
        }

        public bool RemoveCardholder(Guid cardholder) => Cardholders.Remove(cardholder);
    }

    public class BOBadge : BOEntity, IBOBadge
    {
        public BOBadge(DirectoryServer server, Guid id) : base(server, id, EntityType.Badge)
        {
        }

        public string Design { get { return Attribute("Design"); } set { Attributes["Design"] = value; } }
    }
}
