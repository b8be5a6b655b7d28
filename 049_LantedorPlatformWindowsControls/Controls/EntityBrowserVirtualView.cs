// Written from its callers in 049 (ConfigurationPage shows the roles in it).
namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Flat view of entities that have no place in a hierarchy of their own (roles, schedules,
    /// ...), listed by type.
    /// </summary>
    public class EntityBrowserVirtualView : EntityBrowserFlatView
    {
    }
}
