// Written from its subclass in 054 (the vault's snapshot panel): a virtualizing panel whose cleanup of the items
// out of view subclasses take part in.
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    public abstract class VirtualizingWrapPanel : VirtualizingPanel
    {
        /// <summary>Removes the containers of the items out of view.</summary>
        protected virtual void PerformCleanup()
        {
        }
    }
}
