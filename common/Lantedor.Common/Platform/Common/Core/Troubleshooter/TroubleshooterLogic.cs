using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

// Written from its callers (040's access report checks a cardholder's permission level against an area's threat
// level): the permission level that applies to a cardholder, a cardholder group or an entity's parents. A lower
// number is a higher permission; a cardholder without a level of its own takes the highest of its groups'.
// The troubleshooting of one access (039's access diagnostic page) is written from its caller too: see Troubleshoot.
namespace Lantedor.Platform.Common.Core.Troubleshooter
{
    public static class TroubleshooterLogic
    {
        /// <summary>How a line of a troubleshooting result reads (039's access diagnostic colours it so).</summary>
        public enum State
        {
            Success,
            Warning,
            Error,

            // The names 039's result converter gives the same states.
            PASS = Success,
            ADVISORY = Warning,
            FAIL = Error,
        }

        /// <summary>A line of a troubleshooting result: what was found, and how it reads.</summary>
        public sealed class ResultAudit
        {
            public ResultAudit(string message, State state)
            {
                Message = message;
                ResultState = state;
            }

            public string Message { get; private set; }

            public State ResultState { get; private set; }

            public override string ToString() => Message;
        }

        public const int NoLevel = int.MaxValue;

        public static int GetCardholderPermissionLevel(IDatastoreProxy proxy, IBOCardholder cardholder)
        {
            if (cardholder.AccessPermissionLevel != NoLevel)
                return cardholder.AccessPermissionLevel;
            return GetParentPermissionLevel(proxy, cardholder);
        }

        public static int GetCardHolderGroupPermissionLevel(IDatastoreProxy proxy, IBOCardholderGroup group)
        {
            return group.AccessPermissionLevel != NoLevel ? group.AccessPermissionLevel : GetParentPermissionLevel(proxy, group);
        }

        /// <summary>The highest (lowest numbered) level of the groups the entity is a member of.</summary>
        public static int GetParentPermissionLevel(IDatastoreProxy proxy, IBOEntity entity)
        {
            int level = NoLevel;
            if (entity.Parents == null)
                return level;
            foreach (Guid parent in entity.Parents)
            {
                var group = proxy.EntityManager.GetEntity<IBOCardholderGroup>(parent);
                if (group != null)
                    level = Math.Min(level, GetCardHolderGroupPermissionLevel(proxy, group));
            }
            return level;
        }

        /// <summary>What the analysis of an access concludes (the diagnostic page adds it as its last line).</summary>
        public enum Conclusion
        {
            /// <summary>An access rule that applies at that time denies the cardholder.</summary>
            Denialistic,
            /// <summary>No access rule that applies at that time grants the cardholder access.</summary>
            Dissuasive,
            /// <summary>The credentials presented name no one cardholder.</summary>
            Cautionary,
            /// <summary>An access rule that applies at that time grants the cardholder access, and none denies it.</summary>
            Permissive,
            /// <summary>The cardholder or a credential is not active.</summary>
            Blocked,
        }

        /// <summary>The lines of an analysis and its conclusion.</summary>
        public sealed class Result
        {
            public Result(IList<ResultAudit> items, Conclusion conclusion)
            {
                Items = items;
                AnalysisConclusion = conclusion;
            }

            public IList<ResultAudit> Items { get; private set; }

            public Conclusion AnalysisConclusion { get; private set; }
        }

        /// <summary>
        /// Whether the credentials presented (a second one for a card-and-PIN reader, else Guid.Empty) give access
        /// at the access point at that time (UTC): the credentials and their cardholder, then the access rules of the
        /// access point or of its group whose schedule covers the time. With actualResult, the conclusion is the
        /// result the access would actually get: a cardholder or credential that is not active is blocked before
        /// any rule is read; without it, the rules alone conclude. A denying rule wins over a granting one.
        /// </summary>
        public static Result Troubleshoot(IDatastoreProxy proxy, Guid credential1, Guid credential2, Guid accessPoint, DateTime timestamp, bool actualResult)
        {
            var items = new List<ResultAudit>();
            Guid cardholderGuid = Guid.Empty;
            bool identified = true;
            bool active = true;

            var credentials = new[] { credential1, credential2 }.Where(guid => guid != Guid.Empty).ToList();
            if (credentials.Count == 0)
            {
                items.Add(Line("TroubleshooterNoCredential", State.Error));
                identified = false;
            }
            foreach (Guid guid in credentials)
            {
                var credential = proxy.EntityManager.GetEntity<IBOCredential>(guid);
                if (credential == null || credential.Cardholder == Guid.Empty)
                {
                    items.Add(Line("TroubleshooterCredentialUnassigned", State.Error, credential?.Name ?? guid.ToString()));
                    identified = false;
                    continue;
                }
                if (cardholderGuid != Guid.Empty && cardholderGuid != credential.Cardholder)
                {
                    items.Add(Line("TroubleshooterCredentialsOfDifferentCardholders", State.Error, credential.Name));
                    identified = false;
                }
                cardholderGuid = credential.Cardholder;
                bool credentialActive = credential.AccessStatus == AccessStatus.Active;
                items.Add(Line(credentialActive ? "TroubleshooterCredentialActive" : "TroubleshooterCredentialInactive",
                    credentialActive ? State.Success : State.Error, credential.Name, credential.AccessStatus));
                active &= credentialActive;
            }

            var cardholder = cardholderGuid == Guid.Empty ? null : proxy.EntityManager.GetEntity<IBOCardholder>(cardholderGuid);
            if (cardholder == null)
            {
                if (identified && credentials.Count > 0)
                    items.Add(Line("TroubleshooterCredentialUnassigned", State.Error, cardholderGuid));
                return new Result(items, Conclusion.Cautionary);
            }
            if (!identified)
                return new Result(items, Conclusion.Cautionary);

            bool cardholderActive = cardholder.AccessStatus == AccessStatus.Active;
            items.Add(Line(cardholderActive ? "TroubleshooterCardholderActive" : "TroubleshooterCardholderInactive",
                cardholderActive ? State.Success : State.Error, cardholder.Name, cardholder.AccessStatus));
            active &= cardholderActive;

            var point = proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPoint);
            var targets = new HashSet<Guid> { accessPoint };
            if (point != null && point.GetParentAPG() != Guid.Empty)
                targets.Add(point.GetParentAPG());

            bool granted = false;
            bool denied = false;
            foreach (Guid ruleGuid in proxy.EntityManager.GetEntityList(EntityType.AccessRule))
            {
                var rule = proxy.EntityManager.GetEntity<IBOAccessPointRule>(ruleGuid);
                if (rule == null || rule.AccessPoint == null || !rule.AccessPoint.Any(targets.Contains))
                    continue;
                if (!rule.GetAllCardholder(true).Contains(cardholder.EntityGuid))
                    continue;
                var schedule = rule.Schedule == Guid.Empty ? null : proxy.EntityManager.GetEntity<IBOSchedule>(rule.Schedule);
                if (schedule != null && !CoverageSerializer.Deserialize(schedule.XmlData).IsTimeCovered(timestamp))
                {
                    items.Add(Line("TroubleshooterRuleScheduleDoesNotCover", State.Warning, rule.Name, schedule.Name));
                    continue;
                }
                items.Add(Line(rule.Positive ? "TroubleshooterRuleGrants" : "TroubleshooterRuleDenies",
                    rule.Positive ? State.Success : State.Error, rule.Name));
                if (rule.Positive)
                    granted = true;
                else
                    denied = true;
            }
            if (!granted && !denied)
                items.Add(Line("TroubleshooterNoRule", State.Warning));

            Conclusion conclusion;
            if (actualResult && !active)
                conclusion = Conclusion.Blocked;
            else if (denied)
                conclusion = Conclusion.Denialistic;
            else if (granted)
                conclusion = Conclusion.Permissive;
            else
                conclusion = Conclusion.Dissuasive;
            return new Result(items, conclusion);
        }

        // A result line: the string read by name (no text of the product's is in the checkout), with what it is about.
        private static ResultAudit Line(string name, State state, params object[] args)
        {
            return new ResultAudit(TLanguage.GetString(name, args), state);
        }
    }
}
