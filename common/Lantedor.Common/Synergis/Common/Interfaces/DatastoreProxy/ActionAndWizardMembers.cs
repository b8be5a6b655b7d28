// Members of the directory interfaces that 049's add-entity wizard and action selection call, written from those callers.
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces.Privileges;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.Synergis.Common
{
    /// <summary>An error the Directory reported for a request, known by the number of its translated message.</summary>
    public class SystemError
    {
        public SystemError(int resourceId)
        {
            ResourceId = resourceId;
        }

        public int ResourceId { get; private set; }

        /// <summary>The exception behind the error, when there is one.</summary>
        public Exception Origin { get; set; }

        /// <summary>The message of the exception behind the error, or null (037 logs it).</summary>
        public string ExceptionMessage => Origin?.Message;

        /// <summary>The entity the error is about, and a second one it names.</summary>
        public Guid Guid { get; set; }
        public Guid GuidParam { get; set; }

        /// <summary>The kind of refusal (045 traces it; 040 checks for a timeout).</summary>
        public Lantedor.Synergis.Common.Enumerations.ErrorType ErrorType { get; set; }

        /// <summary>The values the translated message is formatted with; null when it takes none.</summary>
        public object[] ResourceArguments { get; set; }

        /// <summary>The error's message number and the message of the exception behind it (044 logs it so).</summary>
        public override string ToString()
        {
            return "Error #" + ResourceId + (Origin == null ? string.Empty : ": " + Origin.Message);
        }

        /// <summary>The error's translated message, formatted with its arguments (039's credential creator shows it).</summary>
        public string GetResourceMessage()
        {
            return Lantedor.Sentinel.Resources.TLanguage.GetString(ResourceId, ResourceArguments ?? new object[0]);
        }
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    /// <summary>
    /// The proxy's logon and logoff events with their arguments; the proxy implements it beside
    /// IDatastoreProxy, whose LoggedOn event carries none.
    /// </summary>
    public interface ITodoRemoveFromProxy
    {
        event EventHandler<LoggedOnEventArgs> LoggedOn;

        /// <summary>Raised before the proxy logs off; a handler may cancel the logoff.</summary>
        event EventHandler<LoggingOffEventArgs> LoggingOff;

        event EventHandler<LoggedOffEventArgs> LoggedOff;
    }

    public partial interface IEntityManager
    {
        /// <summary>True while entity edits are pending, not yet written by UpdateDS.</summary>
        bool HasChanges { get; }

        /// <summary>Writes the pending entity edits to the Directory; false with the error when it refuses them.</summary>
        bool UpdateDS(out SystemError error);

        /// <summary>Drops the pending entity edits.</summary>
        void Rollback();
    }

    public partial interface ISecurityManager
    {
        /// <summary>False for action types the system hides from the logged-on user.</summary>
        bool IsActionDisplayed(ActionType actionType);

        /// <summary>True when the logged-on user's access levels allow actions of the type.</summary>
        bool AreAccessLevelsOnLoggedOnUserSufficient(ActionType actionType);

        /// <summary>True when the logged-on user's access levels allow sending an action of the type to the recipient.</summary>
        bool AreAccessLevelsOnLoggedOnUserSufficient(Guid recipient, ActionType actionType);
    }

    public static class SecurityManagerActionExtensions
    {
        /// <summary>True when the logged-on user may send the action: its type and every recipient are allowed; false for no action.</summary>
        public static bool AreAccessLevelsOnLoggedOnUserSufficient(this ISecurityManager securityManager, Action action)
        {
            Guard.ArgumentNotNull(securityManager, "securityManager");
            if (action == null || !securityManager.AreAccessLevelsOnLoggedOnUserSufficient(action.ActionType))
            {
                return false;
            }

            foreach (Guid recipient in action.AllRecipients)
            {
                if (!securityManager.AreAccessLevelsOnLoggedOnUserSufficient(recipient, action.ActionType))
                {
                    return false;
                }
            }

            return true;
        }
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBOPartition
    {
        /// <summary>Whether the user holds the privilege on the entities of this partition.</summary>
        PrivilegeInfo UserHasEntityPrivilege(Guid user, Guid privilege);
    }
}
