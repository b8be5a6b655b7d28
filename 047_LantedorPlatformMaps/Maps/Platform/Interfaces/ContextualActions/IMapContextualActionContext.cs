// Written from its implementer (MapContextualActionContext): the map a contextual action runs on.
namespace Lantedor.Platform.Interfaces.ContextualActions
{
    public interface IMapContextualActionContext
    {
    }
}
