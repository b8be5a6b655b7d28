// Written from its callers in 039 (the set reader mode action's editor): sets the mode of the reader named as
// recipient.
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    public class SetReaderModeAction : Action
    {
        public SetReaderModeAction()
        {
            ActionType = ActionType.SetReaderMode;
        }

        public DeviceReaderMode Mode { get; set; }
    }
}
