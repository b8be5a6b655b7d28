// Written from its caller (047's AuditFormatterMapLayers): an audit record as the audit trail shows it.
using System;

namespace Lantedor.Platform.Audit
{
    public class AuditDataDisplay
    {
        public AuditDataDisplay(Guid entityId, Guid propertyId)
        {
            EntityId = entityId;
            PropertyId = propertyId;
        }

        public Guid EntityId { get; }

        public Guid PropertyId { get; }

        public string Message { get; set; }
    }
}
