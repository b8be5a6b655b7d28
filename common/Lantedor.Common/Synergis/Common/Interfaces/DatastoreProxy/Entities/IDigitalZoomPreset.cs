// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A saved digital zoom of a camera (a name and the zoomed view).</summary>
    public interface IDigitalZoomPreset
    {
    }
}
