// Written from its implementer (GeographicMapCanvas.MapInformation).

namespace Lantedor.Mapping.Controls
{
    public interface IMapInformation
    {
    }
}
