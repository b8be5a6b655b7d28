// Written from its callers in 048 (PatternPopup, TileLayout) and 054.
using System;

namespace Lantedor.Epsilon.Common.Interfaces.SharedComponents
{
    /// <summary>The types (ids) of the components a monitor shares between its pages.</summary>
    public static class SharedComponents
    {
        public static readonly Guid PatternPopup = new Guid("5259AE3D-A1A2-4c05-9EB4-D0FCC28525E4");
        public static readonly Guid PropertiesPane = new Guid("1f0e7c4a-3b52-4d8e-9f61-2a7c5d9e8b01");
        public static readonly Guid TileCanvas = new Guid("1f0e7c4a-3b52-4d8e-9f61-2a7c5d9e8b02");
        public static readonly Guid VideoSynchronizer = new Guid("1f0e7c4a-3b52-4d8e-9f61-2a7c5d9e8b03");
    }
}
