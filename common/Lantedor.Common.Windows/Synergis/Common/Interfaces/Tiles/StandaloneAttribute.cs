// Written from its caller in 048 (Tile.IsStandalonePlugin).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>Marks a tile viewer that shows a content alone: the first standalone viewer that supports it wins.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class StandaloneAttribute : Attribute
    {
    }
}
