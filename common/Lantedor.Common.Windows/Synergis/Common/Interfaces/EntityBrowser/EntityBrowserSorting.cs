// Written from its callers in 049 (EntityBrowserDefaultMenuProvider, EntityBrowser).
namespace Lantedor.Synergis.Common.Interfaces.EntityBrowser
{
    /// <summary>
    /// How the entity browser orders the items under one parent.
    /// </summary>
    public enum EntityBrowserSorting
    {
        /// <summary>By name.</summary>
        Name = 0,

        /// <summary>By entity type, then by name.</summary>
        Type,
    }
}
