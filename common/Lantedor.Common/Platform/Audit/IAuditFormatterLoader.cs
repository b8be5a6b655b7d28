// Written from its implementer (047's AuditFormatterLoader): a class that registers audited properties
// and their formatters with the audit trail engine.
namespace Lantedor.Platform.Audit
{
    public interface IAuditFormatterLoader
    {
        void RegisterAttributes(IAuditExtractionEngine wfAuditTrails);
    }
}
