// Written from its callers in 049 (ConfigurationPage's role navigation item).
namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Partition tree that shows the partitions' members of the browsed types for reading only.
    /// </summary>
    public class EntityBrowserPartitionMembersView : EntityBrowserPartitionView
    {
        /// <summary>
        /// Members are not moved between partitions from this view.
        /// </summary>
        public override bool SupportsDragDrop => false;
    }
}
