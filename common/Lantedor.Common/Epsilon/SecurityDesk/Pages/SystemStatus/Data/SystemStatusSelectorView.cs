// Written from its callers (039's unit status page): the views of the system-status page's entity selector, each
// listing its own entity types. Only the view 039 names is known.
namespace Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data
{
    public enum SystemStatusSelectorView
    {
        None = 0,
        /// <summary>The units, by their area and role.</summary>
        Hardware,
    }
}
