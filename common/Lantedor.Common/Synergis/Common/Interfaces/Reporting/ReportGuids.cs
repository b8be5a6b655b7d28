// Written from its callers in 054 (the protected video drill-down of a camera tile) and 039 (the audit trails report
// of the cardholder creator): the reports, by id.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    public static class ReportGuids
    {
        public static readonly Guid AuditTrails = new Guid("3c6e1f0a-5b2d-4e8f-9a17-2d4c6b8e0a01");
        public static readonly Guid ProtectedVideo = new Guid("3c6e1f0a-5b2d-4e8f-9a17-2d4c6b8e0a02");
    }
}
