/*
 * Shows the system configuration in the cardholder browser as a partition item. It reports the
 * root partition's Guid and the system configuration type, and lists the configuration's root
 * partitions as the children shown on the first page.
 */
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    ///<summary>Ability to show the system config in a partition item.</summary>
    public class CardholderViewSystemConfigPartitionBrowserItem : CardholderViewPartitionItem
    {
        /// <summary>
        /// The inherited page query looks up and filters by this Guid, so cardholders and
        /// credentials are paged from the root partition.
        /// </summary>
        public override Guid Guid
        {
            get
            {
                return Guids.RootPartition;
            }
        }

        public override EntityType Type
        {
            get
            {
                return EntityType.SystemConfiguration;
            }
        }

        /// <summary>
        /// Returns the configuration's root partitions, or an empty list when the wrapped entity is
        /// not a system configuration.
        /// </summary>
        protected override List<Guid> ChildPartitions
        {
            get
            {
                List<Guid> childPartitions = new List<Guid>();
                var currentConfig = m_boEntity as IBOSystemConfiguration;
                if (currentConfig != null)
                { // should not happen
                    childPartitions = currentConfig.RootPartitions;
                }
                return childPartitions;
            }
        }

        public CardholderViewSystemConfigPartitionBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity systemConfig)
            : base(workspace, presenter, systemConfig)
        {
        }

        public override void UpdateIcon()
        {
            Icon = ImageProvider.GetImageSource(Lantedor.Synergis.Common.Enumerations.Extension.GetSmallImage(EntityType.SystemConfiguration));
        }
    }
}
