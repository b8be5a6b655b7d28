using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

// Written from its callers (040's access report checks a cardholder's permission level against an area's threat
// level): the permission level that applies to a cardholder, a cardholder group or an entity's parents. A lower
// number is a higher permission; a cardholder without a level of its own takes the highest of its groups'.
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
    }
}
