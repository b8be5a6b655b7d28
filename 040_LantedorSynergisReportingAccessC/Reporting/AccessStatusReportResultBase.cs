// Written from its callers: the results of 040's cardholder and credential status reports.
namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>The result of a status report.</summary>
    public abstract class AccessStatusReportResultBase : AccessControlReportResult
    {
        // The columns of the status reports' answers: the entity of a row, and a credential's own columns.
        public static class AccessStatusDataSetBase
        {
            public static readonly System.Data.DataColumn GuidColumn = new System.Data.DataColumn("Guid", typeof(System.Guid));
        }

        public static class CredentialStatusDataSet
        {
            public static readonly System.Data.DataColumn CredentialGuidColumn = new System.Data.DataColumn("CredentialGuid", typeof(System.Guid));
            public static readonly System.Data.DataColumn CredentialDescriptionColumn = new System.Data.DataColumn("CredentialDescription", typeof(string));
            public static readonly System.Data.DataColumn CardholderGuidColumn = new System.Data.DataColumn("CardholderGuid", typeof(System.Guid));
            public static readonly System.Data.DataColumn ExternalSystemGuidColumn = new System.Data.DataColumn("ExternalSystemGuid", typeof(System.Guid));
            public static readonly System.Data.DataColumn ExternalSystemNameColumn = new System.Data.DataColumn("ExternalSystemName", typeof(string));
        }
    }
}
