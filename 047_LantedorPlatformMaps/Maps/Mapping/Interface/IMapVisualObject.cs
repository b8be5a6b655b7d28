// Written from its implementers (the KML visuals) and caller (MapHost): a visual the engine places by
// measuring it, then drawing it again where it goes.
namespace Lantedor.Mapping.Interface
{
    public interface IMapVisualObject
    {
        void MeasurePosition(IMapEngine mapEngine);

        void RepositionVisual(IMapEngine mapEngine);
    }
}
