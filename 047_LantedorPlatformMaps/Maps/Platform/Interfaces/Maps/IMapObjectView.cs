// Written from its callers (MapObject.CreateView, MapHost): the view of a map object on a map.
namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapObjectView
    {
        /// <summary>Redraws the parts of the view that the flags name.</summary>
        void Invalidate(MapObjectValidFlags flags, bool isLocalUpdate);
    }
}
