using System;
using System.Linq;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>
    /// The first page of an add-entity wizard: the name and description of the new entity, and the
    /// partitions it goes into (the wizard's desired partitions).
    /// </summary>
    public class BasicInfoPage : WizardPageBase
    {
        private readonly AddEntityWizardStateMachine m_stateMachine;

        public BasicInfoPage(AddEntityWizardStateMachine stateMachine, EntityType entityType)
            : this(stateMachine, entityType, null, null)
        {
        }

        public BasicInfoPage(AddEntityWizardStateMachine stateMachine, EntityType entityType, Lantedor.Windows.Controls.Wizards.GetPageDelegate backPage, Lantedor.Windows.Controls.Wizards.GetPageDelegate nextPage)
            : base(stateMachine, TLanguage.GetString(GlobalTypes.GetEntityDefinition(entityType).NameResourceID), backPage, nextPage)
        {
            m_stateMachine = stateMachine;
            EntityName = string.Empty;
            EntityDescription = string.Empty;
        }

        public string EntityName { get; set; }

        public string EntityDescription { get; set; }

        /// <summary>The names of the partitions the entity will be added to, as the creation summary lists them.</summary>
        public string PartitionName
        {
            get
            {
                return m_stateMachine.DesiredPartitions == null ? string.Empty
                    : string.Join(", ", m_stateMachine.GetDesiredPartitions().ConvertAll(p => p.Name));
            }
        }

        /// <summary>
        /// Adds the entity to each desired partition. False when a partition refuses it, which is then
        /// recorded as a failed step of the outcome; assigned tells whether any partition took it.
        /// </summary>
        public bool AddToPartition(AddEntityOutcome outcome, IBOEntity entity, out bool assignedToDesiredPartition)
        {
            assignedToDesiredPartition = false;
            if (entity == null || m_stateMachine.DesiredPartitions == null)
            {
                return entity != null;
            }

            foreach (IBOPartition partition in m_stateMachine.GetDesiredPartitions())
            {
                if (!partition.AddChild(entity.EntityGuid))
                {
                    outcome.AtomicOutcomes.Add(new AddEntityOutcome.AtomicOutcome(false,
                        string.Format("{0}: {1}", TLanguage.GetString(4210), partition.Name)));
                    return false;
                }

                assignedToDesiredPartition = true;
            }

            return true;
        }

        /// <summary>Whether the page offers the partitions (039's cardholder wizard hides them: a cardholder's credentials
        /// take the cardholder's partitions); kept only: this plain page lists no partitions, the wizard's desired ones decide.</summary>
        public bool PartitionVisible { get; set; } = true;

        /// <summary>The partition the entity goes into: the first desired partition the Directory holds, null when none;
        /// this page makes no new partition, so newPartition is false.</summary>
        public IBOPartition GetPartition(out bool newPartition)
        {
            newPartition = false;
            return m_stateMachine.DesiredPartitions == null ? null : m_stateMachine.GetDesiredPartitions().FirstOrDefault();
        }
    }
}
