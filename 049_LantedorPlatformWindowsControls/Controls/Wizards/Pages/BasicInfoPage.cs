using System;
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
            : base(stateMachine, TLanguage.GetString(GlobalTypes.GetEntityDefinition(entityType).NameResourceID))
        {
            m_stateMachine = stateMachine;
            EntityName = string.Empty;
            EntityDescription = string.Empty;
        }

        public string EntityName { get; set; }

        public string EntityDescription { get; set; }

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
    }
}
