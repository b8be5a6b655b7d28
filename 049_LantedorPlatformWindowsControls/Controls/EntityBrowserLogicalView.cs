// Written from its callers in 054 (the archive transfer and restore browsers): the logical view of the entities,
// areas and what they hold, which is the hierarchical view under the system configuration.
namespace Lantedor.Platform.Windows.Controls
{
    public class EntityBrowserLogicalView : EntityBrowserHierarchicalView
    {
    }
}
