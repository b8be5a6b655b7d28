// Written from its callers in 054 (the camera streams and motion detection pages read a camera's streams).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A video stream of a camera, an entity of the Directory.</summary>
    public partial interface IBOVideoStream : IBOEntity
    {
    }
}
