using System;
using System.Data;
using System.IO;
using Lantedor.Directory.StandIn;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Reporting.AccessControl;
using Xunit;

namespace Tests.AccessControlReports
{
    // 040's credential columns of a report's rows, read from the Directory: a credential's expiration is a date, the
    // date of none (DateTime.MinValue) when the credential never expires, as 039's pages compare it.
    public class CredentialMergeRuleTests
    {
        [Fact]
        public void A_credential_that_never_expires_fills_its_row_with_the_date_of_none()
        {
            var expiring = Guid.NewGuid();
            var never = Guid.NewGuid();
            var path = Path.Combine(Path.GetTempPath(), "t39h-credentials-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<Directory><Server Id=\"4a9cd00c-b47c-4a8c-bf47-ab9ab37df061\" Name=\"Main server\" />" +
                "<Credential Id=\"" + expiring + "\" Name=\"Visitor badge\" ExpirationDate=\"2027-01-31T00:00:00.0000000Z\" />" +
                "<Credential Id=\"" + never + "\" Name=\"Staff badge\" />" +
                "</Directory>");
            DirectoryProxy proxy;
            try { proxy = DirectoryServer.Load(path).Connect(ApplicationType.SecurityDesk); }
            finally { File.Delete(path); }
            ReportInitializer.Load();
            var table = new DataTable();
            table.Columns.Add("CredentialGuid", typeof(Guid));
            table.Rows.Add(expiring);
            table.Rows.Add(never);

            // Merge takes the proxy, the table and the column holding the keys. It returns true
            // and writes CredentialName and CredentialExpirationDate into the same table.
            Assert.True(ReportMergingMethods.Merge(proxy, null, table, table.Columns["CredentialGuid"]));

            Assert.Equal("Visitor badge", table.Rows[0]["CredentialName"]);
            // Converting to UTC makes the check hold whatever DateTimeKind the merged value
            // carries.
            Assert.Equal(new DateTime(2027, 1, 31, 0, 0, 0, DateTimeKind.Utc), ((DateTime)table.Rows[0]["CredentialExpirationDate"]).ToUniversalTime());
            Assert.Equal("Staff badge", table.Rows[1]["CredentialName"]);
            // MinValue is compared as is, with no conversion.
            Assert.Equal(DateTime.MinValue, table.Rows[1]["CredentialExpirationDate"]);
        }
    }
}
