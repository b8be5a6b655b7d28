// Written from its callers (047's audit formatters): an audited property, the resource id of its
// name and the formatter that turns its changes into audit records.
using System;

namespace Lantedor.Platform.Audit
{
    public class AuditAttribute
    {
        public AuditAttribute(Guid propertyId, int nameId, Type formatterType)
        {
            PropertyId = propertyId;
            NameId = nameId;
            FormatterType = formatterType;
        }

        public Guid PropertyId { get; }

        public int NameId { get; }

        public Type FormatterType { get; }
    }
}
