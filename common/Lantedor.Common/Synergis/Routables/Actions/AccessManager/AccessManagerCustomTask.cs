// Written from its callers in 037 (the Access Manager runs custom tasks by their contract: test, engineering logs).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions.AccessManager
{
    /// <summary>A task for the Access Manager role, named by its contract; it gets no answer.</summary>
    public class AccessManagerCustomTask : Action
    {
        public AccessManagerCustomTask()
        {
            ActionType = ActionType.CustomTask;
        }

        /// <summary>Which of the role's handlers runs it.</summary>
        public string TaskContract { get; set; }

        /// <summary>The task's parameters, in the form its contract reads (e.g. "targets|days").</summary>
        public string TaskPayload { get; set; }
    }
}
