// The client module framework: registers the editor of an action type in the event-to-action dialogs.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.Actions
{
    /// <summary>Registers the class as the editor of one action type, for the usages given.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class ActionControlAttribute : Attribute
    {
        public ActionControlAttribute(ActionType actionType, ActionUsage usage)
        {
            ActionType = actionType;
            Usage = usage;
        }

        /// <summary>The editor of the action type in every usage.</summary>
        public ActionControlAttribute(ActionType actionType)
            : this(actionType, ActionUsage.All)
        {
        }

        public ActionType ActionType { get; private set; }

        public ActionUsage Usage { get; private set; }
    }
}
