// Written from its caller (MapBubbleControl): the end of a pan of the map engine.
using System;

namespace Lantedor.Mapping.Interface
{
    public class PanningEventArgs : EventArgs
    {
    }
}
