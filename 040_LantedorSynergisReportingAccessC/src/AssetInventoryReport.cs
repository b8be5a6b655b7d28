namespace Lantedor.Synergis.Reporting.AccessControl
{
    using Lantedor.Directory.Proxy;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.DataModel;
    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.Sentinel.Common.DataSet.Asset;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
    using Lantedor.Sentinel.Interface.ProxyService;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Reporting;
    using Lantedor.Synergis.Reporting.Converters;
    using Lantedor.Synergis.Windows.Data.Fields;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using IField = Lantedor.Synergis.Common.Interfaces.Reporting.IField;
    using LargeImage = Lantedor.AccessControl.Resources.Images.LargeImage;

    /// <summary>
    /// This class defines an Asset Inventory Report.
    /// </summary>
    /// \ingroup AssetInventoryReport
    [Report("{0ADF0E99-4FBE-41A6-A894-188972D2F04C}", 8115, "{789E8929-5211-47bc-B834-2F27513D332C}", Images.SmallImage.AssetInventory, LargeImage.AssetInventory, 3490, 8117, TechnologyType.None)]
    [DrillDown(EntityType.Area)]
    [ExportFullReport(true)]
    [ReportPageLayout(PageLayout.LandscapeA4MultiPage)]
    [FeatureAvailability(new string[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    [PrivilegeSecurity(new string[] { "{C13CD251-E948-4EF8-9297-CF372B89ED1B}" })]
    public class AssetInventoryReport : ProxyReport
    {
        /// <summary>
        /// Gets the name of the last access field.
        /// </summary>
        /// <value>The name of the last access field.</value>
        public const string LastAccessField = "LastAccess";

        /// <summary>
        /// This method is in charge of executing the report. Each time the report needs to be refreshed over time
        /// this method is called.
        /// </summary>
        public override void Execute()
        {
            // Unlike the activity report, the filter and query are not null-checked: a missing
            // filter or an Areas value of null throws here.
            base.Execute();

            AssetInventoryReportFilter filter = base.Filter as AssetInventoryReportFilter;
            AssetAreaPresenceQuery query = base.ReportQuery as AssetAreaPresenceQuery;

            // The areas are passed as expansion entities, so the server resolves their contents.
            // The excluded areas below are removed from that expansion.
            foreach (Guid guid in filter.Areas.IncludedEntities)
            {
                query.IncludedExpansionEntities.Add(guid);
            }

            foreach (Guid guid in filter.Areas.ExcludedEntities)
            {
                query.ExcludedExpansionEntities.Add(guid);
            }

            this.Cookie = Proxy.ReportManager.BeginReportQuery(query, Timeout);
        }

        /// <summary>
        /// This method merge the query result (a dataset) into the report.
        /// </summary>
        /// <param name="e"></param>
        protected override void MergeQueryResult(ReportQueryResultReceivedEventArgs e)
        {
            AssetAreaPresenceDataSet reportResult = (AssetAreaPresenceDataSet)e.Result;
            if (reportResult != null)
            {
                if (Result != null)
                {
                    Result.MergeResult(reportResult.Assets);
                }

                reportResult.Dispose();
            }
        }

        /// <summary>
        /// Create the report query. Each type of report must have its corresponding query.
        /// </summary>
        /// <returns>The report query.</returns>
        protected override IQuery CreateReportQuery()
        {
            // Unlike the activity report, this query never uses device time zones.
            return new AssetAreaPresenceQuery(false);
        }

        /// <summary>
        /// Create the filter UI. Each report must have its associated filter UI.
        /// </summary>
        /// <returns>The filter UI.</returns>
        protected override ReportFilterBase CreateReportFilter()
        {
            return new AssetInventoryReportFilter();
        }

        /// <summary>
        /// Create the report result UI. Each report must have its associated result UI.
        /// </summary>
        /// <returns>The report result UI.</returns>
        protected override ReportResultBase CreateReportResult()
        {
            return new AssetInventoryReportResult();
        }

        /// <summary>
        /// Gets the field.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>The field.</returns>
        public override IField GetField(string fieldName)
        {
            IField field = null;

            // Fields this report does not contain return null instead of being built by the base
            // class.
            if (ContainsField(fieldName))
            {
                field = base.GetField(fieldName);
            }

            return field;
        }

        /// <summary>
        /// Creates the field.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>The field</returns>
        public override IField CreateField(string fieldName)
        {
            return BuildField(Workspace, fieldName) ?? base.CreateField(fieldName);
        }

        /// <summary>
        /// Creates a new instance of a field.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>The field.</returns>
        public static IField BuildField(IWorkspace workspace, string fieldName)
        {
            // When ProxyReport.BuildField returns something that is not a Field, the cast gives
            // null and CreateField falls back to the base.
            Field field = null;

            switch (fieldName)
            {
                case AssetAreaPresenceDataSet.AccessPointGroupName:
                    {
                        // The template and the print converter are bound to the Guid column, so
                        // the group name is resolved from the Guid when shown or printed.
                        DataTemplate dataTemplate = ReportHelper.BuildEntityDataTemplate(workspace, AssetAreaPresenceDataSet.AccessPointGroupGuid);
                        field = new Field(AssetAreaPresenceDataSet.AccessPointGroupName, typeof(string), true, 1896, dataTemplate);
                        EntityGuidToNameConverter converter = new EntityGuidToNameConverter(AssetAreaPresenceDataSet.AccessPointGroupGuid);
                        converter.Initialize(workspace);
                        field.PrintValueConverter = converter;
                        break;
                    }
                default:
                     field = ProxyReport.BuildField(workspace, fieldName) as Field;
                    break;
            }

            return field;
        }

        /// <summary>
        /// Gets the field data template.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>The field data template.</returns>
        public override DataTemplate GetFieldDataTemplate(string fieldName)
        {
            // There is no custom template; this only defers to the base class.
            return (base.GetFieldDataTemplate(fieldName));
        }

        /// <summary>
        /// Inserts the default fields.
        /// </summary>
        protected override void InsertDefaultFields()
        {
            // Unlike the activity report, the base fields are inserted before the asset columns
            // here.
            base.InsertDefaultFields();

            InsertField(AssetAreaPresenceDataSet.AssetGuid, false);
            InsertField(AssetAreaPresenceDataSet.AssetName, true);
            InsertField(AssetAreaPresenceDataSet.AccessPointGroupName, true);
            InsertField(AssetAreaPresenceDataSet.EventTimestamp, true);
            // This uses the InsertField overload without a visibility flag, so SourceEntityGuid
            // gets that overload's default.
            InsertField(AssetAreaPresenceDataSet.SourceEntityGuid);
            InsertField(AssetAreaPresenceDataSet.AccessPointGroupGuid, false);

            AddCorrespondingCustomFields(EntityType.Asset);
            
            // Assets are sorted by name in descending order.
            Result.SortDescriptions.Add(new SortDescription(AssetAreaPresenceDataSet.AssetName, ListSortDirection.Descending));
        }
    }
}
