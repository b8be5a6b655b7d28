// Written from its caller (047's AuditFormatterMapLayers): the change of an audited list: the items
// (their ids joined by commas) that were added or removed.
using System;

namespace Lantedor.Platform.Audit
{
    public class AuditDataListItemAddition
    {
        public AuditDataListItemAddition()
        {
        }

        public AuditDataListItemAddition(Guid entityId, string itemName, ListItemAdditionType changeType)
        {
            EntityId = entityId;
            ItemName = itemName;
            ChangeType = changeType;
        }

        public Guid EntityId { get; set; }

        public string ItemName { get; set; }

        public ListItemAdditionType ChangeType { get; set; }
    }
}
