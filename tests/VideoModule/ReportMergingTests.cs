using System;
using System.Data;
using System.IO;
using ClientHost;
using Lantedor.Directory.StandIn;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting;
using Xunit;

namespace Tests.VideoModule
{
    // Merge methods as a module's report initializer declares them.
    static class CameraMergeMethods
    {
        /// <summary>
        /// Static so the test can see afterwards which proxy Merge passed in.
        /// </summary>
        public static IDatastoreProxy SeenProxy;

        [MergeAssociatedColumns("VideoModuleTestCameraGuid")]
        private static void OnMergeCamera(IDatastoreProxy proxy, IReport report, DataTable dataTable, DataColumn dataColumn)
        {
            SeenProxy = proxy;
            // InsertColumn returns the column to write into, whether it was just added or already
            // there.
            var name = ReportMergingMethods.InsertColumn(dataTable, "VideoModuleTestCameraName", typeof(string));
            foreach (DataRow row in dataTable.Rows)
                row[name] = row[dataColumn].ToString();
        }
    }

    public class ReportMergingTests
    {
        [Fact]
        public void A_column_is_merged_by_the_method_registered_for_its_name_and_no_other()
        {
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"));
            var proxy = directory.Connect(ApplicationType.SecurityDesk);
            var workspace = new ClientWorkspace(proxy, ApplicationType.SecurityDesk);
            ReportMergingMethods.Discover(typeof(CameraMergeMethods));
            Lantedor.Synergis.Reporting.Video.ReportInitializer.Load();

            var table = new DataTable();
            var cameraGuid = table.Columns.Add("VideoModuleTestCameraGuid", typeof(Guid));
            var other = table.Columns.Add("VideoModuleTestOtherGuid", typeof(Guid));
            var guid = Guid.NewGuid();
            table.Rows.Add(guid, Guid.NewGuid());

            // No method is registered for this column, so Merge returns false and adds no column.
            Assert.False(ReportMergingMethods.Merge(workspace, table, other));
            Assert.Equal(2, table.Columns.Count);
            // The registered method runs with the workspace's proxy and writes each row's GUID as
            // text.
            Assert.True(ReportMergingMethods.Merge(workspace, table, cameraGuid));
            Assert.Same(proxy, CameraMergeMethods.SeenProxy);
            Assert.Equal(guid.ToString(), table.Rows[0]["VideoModuleTestCameraName"]);
            // A second merge fills the column it added before instead of adding another.
            Assert.True(ReportMergingMethods.Merge(workspace, table, cameraGuid));
            // Still three columns: the two the test added plus the one name column.
            Assert.Equal(3, table.Columns.Count);
        }
    }
}
