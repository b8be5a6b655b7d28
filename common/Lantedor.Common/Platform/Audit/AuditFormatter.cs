// Written from its subclasses (047's audit formatters): turns the change of an audited property into
// audit records, and a record into the text the audit trail shows. By default a change gives one
// record whose value is the new value's text.
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Platform.Audit
{
    public abstract class AuditFormatter
    {
        public virtual IEnumerable<AuditData> GetAuditData(AuditDataStorage auditDataStorage, AuditAttribute auditAttribute)
        {
            var auditData = new AuditData(auditDataStorage.EntityId, auditAttribute.PropertyId);
            auditData.ValueEx = auditDataStorage.NewValue?.Cast<object>().StringJoin(",");
            return new[] { auditData };
        }

        public virtual AuditDataDisplay Translate(AuditData auditData, AuditAttribute auditAttribute)
        {
            return new AuditDataDisplay(auditData.EntityId, auditData.PropertyId) { Message = auditData.ValueEx };
        }
    }
}
