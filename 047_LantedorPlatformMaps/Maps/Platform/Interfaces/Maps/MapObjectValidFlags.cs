// Written from its callers (047's map objects and views): what part of a map object changed.
using System;

namespace Lantedor.Platform.Interfaces.Maps
{
    [Flags]
    public enum MapObjectValidFlags
    {
        None = 0,
        Position = 1,
        Rectangle = 2,
        RotationScaleZ = 4,
        Size = 8,
        File = 16,
        Link = 32,
        Metadata = 64,
        Data = 128,
        All = Position | Rectangle | RotationScaleZ | Size | File | Link | Metadata | Data
    }
}
