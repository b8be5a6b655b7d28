using System;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>The partitions an entity being created goes into: an entity selector of partitions.</summary>
    public class PartitionSelectorControl : EntitySelector
    {
        public PartitionSelectorControl()
        {
            EntityTypes.Add(EntityType.Partition);
            SelectableEntityTypes.Add(EntityType.Partition);
        }
    }
}
