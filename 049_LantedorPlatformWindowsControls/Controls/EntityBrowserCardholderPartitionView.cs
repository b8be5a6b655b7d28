// Written from its caller in 039 (the badging sub task of the access-control page, by partition): the cardholders
// and cardholder groups under the partitions they are members of.
using System;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>Tree of the partitions holding the cardholder groups and cardholders that are their members.</summary>
    public class EntityBrowserCardholderPartitionView : EntityBrowserPartitionView
    {
        private readonly IEntityTypeCollection m_entityTypes = new EntityTypeCollection { { EntityType.CardholderGroup, Array.Empty<byte>() }, { EntityType.Cardholder, Array.Empty<byte>() } };

        /// <inheritdoc />
        public override IEntityTypeCollection DefaultEntityTypes => m_entityTypes;
    }
}
