// Written from its callers in 054: the dialog of a PTZ protocol's specific commands, which tells the command the user
// chose (the PTZ specific dialog hosts a protocol's, and passes its commands on).
using System;

namespace Lantedor.VideoSurveillance.Interfaces.Ptz
{
    public interface IPtzSpecificDialog
    {
        event EventHandler<PtzSpecificCommandEventsArgs> PtzSpecificCommand;
    }
}
