// Written from its implementer (MapHost) and callers (map items, bubbles, menu items): the map an
// item or a bubble is shown on.
using System;
using System.Windows;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapInstance
    {
        Guid MapId { get; set; }

        IMapEngine MapEngine { get; }

        Coordinate PixelToCoordinate(Point pt);
    }
}
