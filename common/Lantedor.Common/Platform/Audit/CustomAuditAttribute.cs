// Written from its caller (047's AuditFormatterLoader): an audited property given by its id's text.
using System;

namespace Lantedor.Platform.Audit
{
    public class CustomAuditAttribute : AuditAttribute
    {
        public CustomAuditAttribute(string propertyId, int nameId, Type formatterType)
            : base(new Guid(propertyId), nameId, formatterType)
        {
        }
    }
}
