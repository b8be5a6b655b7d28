// Written from its callers (039's unit status page asks the Directory for the units in the states its filter shows).
using System.Collections.ObjectModel;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data
{
    public static class RunningStateHelper
    {
        /// <summary>
        /// The running states of the entities the filter shows: the up ones (running, possibly with warnings or issues)
        /// for ShowUpEntities, the down ones (not running, stopped, down) for ShowDownEntities; null when it shows
        /// neither, so that the query keeps its own states.
        /// </summary>
        public static Collection<RunningState> GetAssociatedRunningStates(StatusFilter filter)
        {
            if ((filter & (StatusFilter.ShowUpEntities | StatusFilter.ShowDownEntities)) == 0)
            {
                return null;
            }
            var states = new Collection<RunningState>();
            if ((filter & StatusFilter.ShowUpEntities) != 0)
            {
                states.Add(RunningState.Running);
                states.Add(RunningState.Started);
                states.Add(RunningState.Warning);
                states.Add(RunningState.RunningWithIssues);
            }
            if ((filter & StatusFilter.ShowDownEntities) != 0)
            {
                states.Add(RunningState.NotRunning);
                states.Add(RunningState.Stopped);
                states.Add(RunningState.Down);
            }
            return states;
        }
    }
}
