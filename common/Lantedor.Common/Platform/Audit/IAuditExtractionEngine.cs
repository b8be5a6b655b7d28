// Written from its caller (047's AuditFormatterLoader): the audit trail engine that the client's
// formatter loaders register their audited properties with.
namespace Lantedor.Platform.Audit
{
    public interface IAuditExtractionEngine
    {
        void AddAuditAttribute(AuditAttribute attribute);
    }
}
