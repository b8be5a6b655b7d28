using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The partition an entity being created goes into: an entity selector of partitions, with the one chosen (set by
    /// the wizard or picked by the user), the partitions it does not offer, and whether there is a choice at all.
    /// </summary>
    public class PartitionSelectorControl : EntitySelector
    {
        private IWorkspace m_workspace;
        private Guid m_partition;

        public PartitionSelectorControl()
        {
            EntityTypes.Add(EntityType.Partition);
            SelectableEntityTypes.Add(EntityType.Partition);
            SelectedEntititesChanged += OnSelectedEntitiesChanged;
        }

        /// <summary>Raised when the chosen partition changed.</summary>
        public event EventHandler Modified;

        /// <summary>False when the system partition may not be chosen (039's wizards).</summary>
        public bool ShowSystemPartition { get; set; } = true;

        /// <summary>The partitions the selector does not offer.</summary>
        public List<Guid> ExcludedEntities
        {
            get { return ExcludedEntitites; }
            set
            {
                ExcludedEntitites.Clear();
                if (value != null)
                    ExcludedEntitites.AddRange(value);
            }
        }

        /// <summary>True once a partition is chosen.</summary>
        public bool IsStateValid => m_partition != Guid.Empty;

        /// <summary>True when the system has more than one partition to choose from.</summary>
        public bool HasMultiplePartitions => m_workspace?.Proxy != null && m_workspace.Proxy.EntityManager.GetEntityList(EntityType.Partition).Count > 1;

        /// <summary>Lists the partitions of the workspace that an entity of the type may be added to.</summary>
        public void Initialize(IWorkspace workspace, Guid requiredPrivilege, EntityType entityType)
        {
            m_workspace = workspace;
            Initialize(workspace);
        }

        /// <summary>Chooses the partition; false when it is not offered (excluded, the hidden system partition, or unknown).</summary>
        public bool SetPartition(Guid partition)
        {
            if (partition == Guid.Empty || ExcludedEntitites.Contains(partition))
                return false;
            if (!ShowSystemPartition && partition == Lantedor.Synergis.Common.Guids.SystemPartition)
                return false;
            if (m_workspace?.Proxy?.EntityManager.GetEntity<IBOPartition>(partition) == null)
                return false;
            m_partition = partition;
            Modified?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>The chosen partition; <paramref name="isNew"/> tells whether it was created from the selector (never here).</summary>
        public IBOPartition GetPartition(out bool isNew)
        {
            isNew = false;
            return m_partition == Guid.Empty ? null : m_workspace?.Proxy?.EntityManager.GetEntity<IBOPartition>(m_partition);
        }

        private void OnSelectedEntitiesChanged(object sender, EventArgs e)
        {
            var selected = SelectedEntities.FirstOrDefault();
            if (selected != Guid.Empty)
                SetPartition(selected);
        }
    }
}
