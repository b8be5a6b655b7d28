using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Lantedor.Directory.StandIn;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.DataSet.ReportQuery;
using Lantedor.Sentinel.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Reporting.AccessControl;
using Xunit;

namespace Tests.AccessControlReports
{
    // The queries 040's cardholder status, visitor and IO configuration reports send, answered by the Directory stand-in
    // from the client host's file, and their rows merged by the reports' own result classes (the reports themselves
    // name WPF types and do not load here).
    public class EntityQueryTests
    {
        private static readonly Guid Alice = new Guid("b2c4d6e8-5f7a-4b1c-9d3e-1a2b3c4d5e18");
        private static readonly Guid Ben = new Guid("7c3e5a91-2b4d-4f6e-8a1c-9d0b2e4f6a20");

        private static DirectoryProxy Connect()
        {
            var proxy = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml")).Connect(ApplicationType.SecurityDesk);
            Assert.True(proxy.Logon("operator", "operator"));
            return proxy;
        }

        // The answer to the query of that cookie, as the reports wait for it.
        private static List<Guid> Run(DirectoryProxy proxy, EntityQuery query)
        {
            var answers = new Dictionary<int, List<Guid>>();
            proxy.EntityQueryCompleted += (s, e) => { lock (answers) answers[e.UniqueId] = e.Result; };
            int cookie = proxy.BeginEntityQuery(query);
            Assert.True(SpinWait.SpinUntil(() => { lock (answers) return answers.ContainsKey(cookie); }, 5000));
            return answers[cookie];
        }

        // The query as CardholderStatusReport.CreateReportQuery builds it with no filter set.
        private static CardholderPageQuery StatusQuery()
        {
            return new CardholderPageQuery
            {
                MaxResultsCount = 10000,
                ValidFlag = ValidFlags.ValidFlagIsManualValid | ValidFlags.ValidFlagIsCurrent | ValidFlags.ValidFlagShowInCardholderViews,
                VisitorsOnly = null
            };
        }

        [Fact]
        public void The_credential_status_report_gets_the_files_credentials_with_their_cardholder_and_on_a_pin_filter_the_pin_alone()
        {
            var proxy = Connect();
            ReportInitializer.Load();
            // As CredentialStatusReport builds it, its cardholder filter naming the file's cardholder.
            var query = new CredentialPageQuery
            {
                MaxResultsCount = 10000,
                ValidFlag = ValidFlags.IncludeClearanceInheritedFromCardholder | ValidFlags.CheckCredentialValidity | ValidFlags.RevalidateOnCardholderDateChange,
                Cardholders = new List<Guid> { Alice }
            };

            var row = CredentialRows(proxy, query).Single(r => (string)r["CredentialName"] == "Alice's card");
            Assert.Equal(Alice, row["CardholderGuid"]);
            Assert.Equal("Alice Martin", row["CardholderName"]);
            Assert.Equal("Martin", row["CardholderLastName"]);

            // Filtered on the PIN format, as CredentialStatusReport sets it (credential type 3): her PIN alone, with its code.
            query.CredentialType = 3;
            row = CredentialRows(proxy, query).Single();
            Assert.Equal("Alice's PIN", row["CredentialName"]);
            Assert.Equal("4321", row["CredentialStatus_PinCode"]);
        }

        // The rows AccessStatusReportBase.OnProxyEntityQueryCompleted makes of the answer, merged by the report's result.
        private static IEnumerable<DataRow> CredentialRows(DirectoryProxy proxy, CredentialPageQuery query)
        {
            var table = new DataTable();
            table.Columns.Add("Guid", typeof(Guid));
            foreach (var id in Run(proxy, query)) table.Rows.Add(id);
            var result = new CredentialStatusReportResult { Proxy = proxy };
            Assert.True(result.MergeResult(table));
            return result.Data.Rows.Cast<DataRow>();
        }

        [Fact]
        public void A_manager_report_leaves_the_visitors_out_and_the_visitor_report_keeps_only_them()
        {
            var proxy = Connect();
            // The status report (VisitorsOnly null) lists cardholders and visitors alike.
            Assert.Equal(new[] { Alice, Ben }, Run(proxy, StatusQuery()));
            var manager = StatusQuery();
            manager.VisitorsOnly = false;
            Assert.Equal(new[] { Alice }, Run(proxy, manager));
            var visitors = StatusQuery();
            visitors.VisitorsOnly = true;
            Assert.Equal(new[] { Ben }, Run(proxy, visitors));
        }

        [Fact]
        public void The_visitor_report_gets_the_checked_in_visitor_and_his_escort_as_a_row()
        {
            var proxy = Connect();
            var answers = new Dictionary<int, VisitorQueryCompletedEventArgs>();
            proxy.VisitorManager.VisitorQueryCompleted += (s, e) => { lock (answers) answers[e.UniqueId] = e; };

            // As VisitorReport.ApplyFilter sets it for the checked-in state.
            int cookie = proxy.VisitorManager.BeginVisitorQuery(new VisitorPageQuery { MaxResultsCount = 10000, VisitorState = VisitorState.Checkin });
            Assert.True(SpinWait.SpinUntil(() => { lock (answers) return answers.ContainsKey(cookie); }, 5000));

            // The rows VisitorReport makes of the visitors found, merged by its result.
            var table = new DataTable();
            table.Columns.Add("Guid", typeof(Guid));
            foreach (var visitor in answers[cookie].ReturnedVisitors) table.Rows.Add(visitor.Guid);
            var result = new VisitorReportResult { Proxy = proxy };
            Assert.True(result.MergeResult(table));
            var row = result.Data.Rows.Cast<DataRow>().Single();
            Assert.Equal(Ben, row[VisitorReport.GuestGuidField]);
            Assert.Equal("Okafor", row[VisitorReport.GuestLastNameField]);
            Assert.Equal("Alice Martin", row[VisitorReport.VisitorEscortField]);

            cookie = proxy.VisitorManager.BeginVisitorQuery(new VisitorPageQuery { VisitorState = VisitorState.Checkout });
            Assert.True(SpinWait.SpinUntil(() => { lock (answers) return answers.ContainsKey(cookie); }, 5000));
            Assert.Empty(answers[cookie].ReturnedVisitors);
        }

        [Fact]
        public void The_io_configuration_report_gets_a_row_per_device_of_the_files_unit()
        {
            var proxy = Connect();
            DataTable rows = null;
            int answered = 0;
            proxy.IOConfigurationManager.EventIOConfigQueryCompleted += (cookie, ok, table, error) => { rows = table; answered = cookie; };

            // As IOConfigReport.Execute sends it with no filter set.
            int sent = proxy.IOConfigurationManager.BeginIOConfigQuery(new IOConfigReportQuery(IOConfigurationQueryType.AccessPoints) { MaxResultsCount = 10000 });
            Assert.True(SpinWait.SpinUntil(() => answered == sent, 5000));
            var result = new IOConfigReportResult { Proxy = proxy };
            Assert.True(result.MergeResult(rows));

            var byDevice = result.Data.Rows.Cast<DataRow>().ToDictionary(r => (string)r[IOConfigReport.DeviceName]);
            Assert.Equal(new[] { "Out 1 strike", "Reader #1" }, byDevice.Keys.OrderBy(k => k));
            Assert.All(byDevice.Values, r => Assert.Equal("Front unit", r[IOConfigReport.UnitName]));
            // Both are wired to access points of the front door, which controls them.
            Assert.All(byDevice.Values, r => Assert.Equal("Front door", r[IOConfigReport.Controlling]));
            Assert.Equal("Reader_1_1", byDevice["Reader #1"][IOConfigReport.PhysicalName]);
        }
    }
}
