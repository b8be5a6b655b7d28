// Written from its caller (047's AuditFormatterMapLayers): the old and new values of an audited
// property of an entity.
using System;
using System.Collections;

namespace Lantedor.Platform.Audit
{
    public class AuditDataStorage
    {
        public AuditDataStorage(Guid entityId, IEnumerable oldValue, IEnumerable newValue)
        {
            EntityId = entityId;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public Guid EntityId { get; }

        public IEnumerable OldValue { get; }

        public IEnumerable NewValue { get; }
    }
}
