// Written from its implementer (MapItem): a map item the engine can turn.
namespace Lantedor.Mapping.Controls
{
    public interface IRotatable
    {
        double Rotation { get; set; }

        bool CanRotate { get; }
    }
}
