// Written from its callers in 054 (the CCTV keyboard sends a PTZ command to a camera through the Directory when
// neither the workspace's PTZ command nor its own PTZ manager can): a camera's PTZ command and its arguments.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    public class PtzCommandAction : Action
    {
        public PtzCommandType CommandType { get; set; }
        public int Parameter1 { get; set; }
        public int Parameter2 { get; set; }
    }
}
