/*
 * Cardholder management report that reuses the cardholder status report almost entirely. It swaps
 * in its own filter and result types and leaves the query's page size untouched. It asks for all
 * cardholders instead of visitors only. It turns each completed entity page query into a
 * one-column table of guids before handing it to the base arrangement. Its default columns are the
 * status report's plus the description and the cardholder name.
 */
namespace Lantedor.Synergis.Reporting.AccessControl
{
    using System.ComponentModel.Design;
    using System.Data;

    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Sentinel.Common.DataSet.ReportQuery;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Reporting;
    using Lantedor.Synergis.Resources;

    using global::Lantedor.Epsilon.Common.Interfaces.Tasks;

    using Sentinel.Common.Enumerations;

    /// <summary>
    /// Specialized class for the card holders report.
    /// </summary>
    [Lantedor.Synergis.Common.Config.Enumerations.FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    [PrivilegeSecurity("DC0C0983-C737-4aa7-BA1E-798C4010C4E5")]
    [ReportConfiguration(typeof(CardholderManagerReportConfiguration))]
    [TaskConfiguration(new ApplicationType[] { ApplicationType.ServerAdmin, ApplicationType.ClientSDK })]
    [Report("{44DCB8ED-2654-459a-B1FF-F67AB0C2CEB7}", 1146, Images.SmallImage.CardholderManagementReport, global::Lantedor.AccessControl.Resources.Images.LargeImage.CardholderManagementReport)]
    [ExportFullReport(false)]
    public class CardholderManagerReport : CardholderStatusReport
    {
        /// <seealso cref="ProxyReport.CreateReportResult"/>.
        protected override ReportResultBase CreateReportResult()
        {
            return new CardholderManagerReportResult();
        }

        /// <seealso cref="ProxyReport.CreateReportFilter"/>.
        protected override ReportFilterBase CreateReportFilter()
        {
            return new CardholderManagerReportFilter();
        }

        /// <seealso cref="ProxyEntityPageReport.SetQueryPageSize"/>.
        protected override void SetQueryPageSize()
        {
        }

        /// <seealso cref="ProxyReport.CreateReportQuery"/>.
        protected override IQuery CreateReportQuery()
        {
            // If the base query is not a CardholderPageQuery, the cast gives null and that null is
            // returned; otherwise visitors-only is turned off so regular cardholders are included.
            CardholderPageQuery query = base.CreateReportQuery() as CardholderPageQuery;
            if (query != null)
            {
                query.VisitorsOnly = false;
            }

            return query;
        }

        /// <summary>
        /// Called when [proxy entity query completed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="EntityQueryCompletedEventArgs"/> instance containing the event data.</param>
        protected override void OnProxyEntityQueryCompleted(object sender, EntityQueryCompletedEventArgs args)
        {
            // The result guids become rows of a single Guid column, one row per guid in result
            // order; an empty result still gives the column with no rows.
            DataTable dt = new DataTable();
            dt.Columns.Add("Guid", typeof(global::System.Guid));
            foreach (global::System.Guid guid in args.Result)
            {
                dt.Rows.Add(new object[] { guid });
            }
            // The page's unique id, success flag and error are passed through unchanged together
            // with the table.
            this.ArrangeDataTableFromEntityPageQuery(args.UniqueId, args.Success, args.Error, dt, false);
        }

        protected override void InsertDefaultFields()
        {
            // The base defaults go first, and the two extra fields are added after them.
            base.InsertDefaultFields();
            InsertField(DescriptionField, false);
            InsertField("CardholderName", false);
        }
    }
}
