// Written from its callers (FieldOfViewAdorner, the arc thumbs): where on a field of view's arc a thumb
// sits.
namespace Lantedor.Platform.Maps.Common
{
    public enum ArcPointLocation
    {
        Start,
        Middle,
        End
    }
}
