// Written from its callers in 039 (the badging sub task of the access-control page, the cardholder and cardholder
// group wizards' owner and parent pickers): the cardholders under the cardholder groups they are members of.
using System;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Tree of the cardholder groups, each holding its member groups and cardholders; the browser's types, when it
    /// names some, replace the defaults.
    /// </summary>
    public class EntityBrowserCardholderView : EntityBrowserHierarchicalView
    {
        private readonly IEntityTypeCollection m_entityTypes = new EntityTypeCollection { { EntityType.CardholderGroup, Array.Empty<byte>() }, { EntityType.Cardholder, Array.Empty<byte>() } };

        /// <inheritdoc />
        public override IEntityTypeCollection DefaultEntityTypes => m_entityTypes;
    }
}
