using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>The partitions an entity being created goes into, among those where the user holds the privilege of creating it.</summary>
    public class ModelPartitionsSelector : PartitionSelectorControl
    {
        /// <summary>The privilege the user must hold in a partition to put the entity there.</summary>
        public Privilege Privilege { get; private set; }

        public void Initialize(IWorkspace workspace, Privilege privilege)
        {
            Privilege = privilege;
            Initialize(workspace);
        }
    }
}
