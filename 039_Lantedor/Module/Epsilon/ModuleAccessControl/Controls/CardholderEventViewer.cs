// Written from its caller in 039 (CardholderEventViewerBuilder.CreateView): the view of a door access event in a tile's event viewer.
// Its plainest form is the asset event's view: the name the content gives, read from the content the tile gives it.
namespace Lantedor.Epsilon.ModuleAccessControl.Controls
{
    public class CardholderEventViewer : AssetEventViewer
    {
    }
}
