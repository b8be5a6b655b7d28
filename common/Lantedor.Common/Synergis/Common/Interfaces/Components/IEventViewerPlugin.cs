// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.Components
{
    public interface IEventViewerPlugin
    {
    }
}
