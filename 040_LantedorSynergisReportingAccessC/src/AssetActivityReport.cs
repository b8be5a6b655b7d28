namespace Lantedor.Synergis.Reporting.AccessControl
{
    using Lantedor.Directory.Proxy;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.BusinessObjects;
    using Lantedor.Platform.DataModel;
    using Lantedor.Platform.Windows.Controls.Filters;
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
    using Lantedor.Synergis.Windows.Data.Converters;
    using Lantedor.Synergis.Windows.Data.Fields;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using IField = Lantedor.Synergis.Common.Interfaces.Reporting.IField;
    using LargeImage = Lantedor.AccessControl.Resources.Images.LargeImage;

    /// <summary>
    /// This class defines an Asset Activity Report.
    /// </summary>
    /// \ingroup AssetActivityReport
    [Report("{756213FB-9D4F-418C-AF47-13030EBE6BEC}", 8114, "{789E8929-5211-47bc-B834-2F27513D332C}", Images.SmallImage.AssetActivity, LargeImage.AssetActivity, 3500, 8116, TechnologyType.None)]
    [DrillDown(EntityType.Asset)]
    [ExportFullReport(true)]
    [FeatureAvailability(new string[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    [PrivilegeSecurity(new string[] { "{85FE2EA0-79D2-47D9-B115-8DD138232964}" })]
    public class AssetActivityReport : ActivityReportBase
    {
        /// <summary>
        /// This method is in charge of executing the report. Each time the report needs to be refreshed over time
        /// this method is called.
        /// </summary>
        public override void Execute()
        {
            // The base call runs first so that Filter and ReportQuery are in place before they are
            // read below.
            base.Execute();

            AssetActivityReportFilter filter = base.Filter as AssetActivityReportFilter;
            // The query is the one built by CreateReportQuery, so this cast only fails if that
            // method is changed to return another query type.
            AssetEventQuery query = base.ReportQuery as AssetEventQuery;

            // With no filter the query is still sent, carrying only the settings made when it was
            // created.
            if (filter != null)
            {
                if (filter.Asset != null)
                {
                    // Only the included assets are added to the query; excluded entities in the
                    // criteria are not passed on.
                    foreach (Guid asset in filter.Asset.IncludedEntities)
                    {
                        query.AddEntityToQuery(asset, EntityType.Asset);
                    }
                }

                if (filter.Events != null)
                {
                    query.Events = filter.Events.Values;
                }

                if (filter.EventTime != null)
                {
                    // FlattenTime turns the filter's time criteria into the single range the query
                    // expects.
                    query.TimeRange = FlattenTime(filter.EventTime);
                }

                if (filter.CustomFields != null)
                {
                    // The custom field values are appended, so running the report again against
                    // the same query object would add them a second time.
                    query.CustomFields.AddRange(filter.CustomFields.FilterValues);
                }
            }

            // The cookie identifies this request when its result comes back through
            // MergeQueryResult.
            this.Cookie = Proxy.ReportManager.BeginReportQuery(query, Timeout);
        }

        /// <summary>
        /// This method merge the query result (a dataset) into the report.
        /// </summary>
        /// <param name="e"></param>
        protected override void MergeQueryResult(ReportQueryResultReceivedEventArgs e)
        {
            // A direct cast: a result of any other dataset type throws here instead of being
            // ignored.
            AssetEventDataSet reportResult = (AssetEventDataSet)e.Result;
            if (reportResult != null)
            {
                if (Result != null)
                {
                    // When the result view is gone, the rows are dropped, but the dataset is still
                    // disposed below.
                    Result.MergeResult(reportResult.AssetEvents);
                }

                reportResult.Dispose();
            }
        }

        /// <summary>
        /// Create the report query.
        /// </summary>
        /// <returns>The report query.</returns>
        protected override IQuery CreateReportQuery()
        {
            AssetActivityReportFilter filter = base.Filter as AssetActivityReportFilter;
            // Device time zones are used only when the current user asks for them and the time
            // filter is absolute. A relative range such as the last hour, or no time filter at
            // all, stays in the default zone.
            AssetEventQuery query = new AssetEventQuery(Proxy.EntityManager.CurrentUser.QueryUsingDeviceTimeZones && filter != null && filter.EventTime != null && filter.EventTime.IsAbsolute);
            // This caps the number of rows the server returns for one query.
            query.MaxResultsCount = MaximumResultCount;
            return query;
        }

        /// <summary>
        /// Create the filter UI.
        /// </summary>
        /// <returns>The filter UI.</returns>
        protected override ReportFilterBase CreateReportFilter()
        {
            return new AssetActivityReportFilter();
        }

        /// <summary>
        /// Create the report result UI.
        /// </summary>
        /// <returns>The report result UI.</returns>
        protected override ReportResultBase CreateReportResult()
        {
            return new AssetActivityReportResult();
        }

        /// <summary>
        /// Insert the default fields to be exported.
        /// </summary>
        protected override void InsertDefaultFields()
        {
            // The order of insertion sets the default column order. The false fields are the Guid
            // columns, which are kept but hidden; the name columns next to them are shown.
            InsertField(AssetEventDataSet.AssetGuid, false);
            InsertField(AssetEventDataSet.AssetName, true);
            InsertField(AssetEventDataSet.EventName, true);
            InsertField(AssetEventDataSet.AccessPointGroupGuid, false);
            InsertField(AssetEventDataSet.AccessPointGroupGuidFrom, false);
            InsertField(AssetEventDataSet.AccessPointGroupName, true);
            InsertField(AssetEventDataSet.AccessPointGroupNameFrom, true);

            // Base fields and custom fields go after the asset-specific columns.
            base.InsertDefaultFields();

            AddCorrespondingCustomFields(EntityType.Asset);

            // The newest events are listed first.
            Result.SortDescriptions.Add(new SortDescription(AssetEventDataSet.EventTimestamp, ListSortDirection.Descending));
        }

        /// <summary>
        /// Creates a new instance of a field that is attached to this report.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>Returns an instance of a <see cref="Field"/> based on the specified <paramref name="fieldName"/> parameter.</returns>
        public override IField CreateField(string fieldName)
        {
            // BuildField's default case always returns a new field, so the base fallback applies
            // only when the first case group's ProxyReport.BuildField result is not a Field.
            return BuildField(Workspace, fieldName) ?? base.CreateField(fieldName);
        }

        /// <summary>
        /// Creates a new instance of a field.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>Returns an instance of a <see cref="Field"/> based on the specified <paramref name="fieldName"/> parameter.</returns>
        public static IField BuildField(IWorkspace workspace, string fieldName)
        {
            Field field;

            switch (fieldName)
            {
                case AssetEventDataSet.AssetGuid:
                case AssetEventDataSet.AssetName:
                case AssetEventDataSet.EventType:
                case AssetEventDataSet.AccessPointGroupGuid:
                case AssetEventDataSet.EventID:
                case AssetEventDataSet.EventTimestamp:
                case AssetEventDataSet.EventName:
                    // The common event columns reuse the shared field definitions.
                    field = ProxyReport.BuildField(workspace, fieldName) as Field;
                    break;
                case AssetEventDataSet.AccessPointGroupGuidTo:
                    // AccessPointGroupGuidTo is typed as a string, not a Guid, and is not shown by
                    // default.
                    field = new Field(fieldName, typeof(string), false);
                    break;
                case AssetEventDataSet.AccessPointGroupNameFrom:
                    {
                        // The shown value is the name, but the template and the converter are
                        // bound to the Guid column, so the name is looked up from the Guid for
                        // both display and printing.
                        DataTemplate dataTemplate = ReportHelper.BuildEntityDataTemplate(workspace, AssetEventDataSet.AccessPointGroupGuidFrom);
                        field = new Field(AssetEventDataSet.AccessPointGroupNameFrom, typeof(string), true, 8120, dataTemplate);
                        EntityGuidToNameConverter converter = new EntityGuidToNameConverter(AssetEventDataSet.AccessPointGroupGuidFrom);
                        converter.Initialize(workspace);
                        field.PrintValueConverter = converter;
                        break;
                    }
                case AssetEventDataSet.AccessPointGroupName:
                    {
                        DataTemplate dataTemplate = ReportHelper.BuildEntityDataTemplate(workspace, AssetEventDataSet.AccessPointGroupGuid);
                        field = new Field(AssetEventDataSet.AccessPointGroupName, typeof(string), true, 8121, dataTemplate);
                        EntityGuidToNameConverter converter = new EntityGuidToNameConverter(AssetEventDataSet.AccessPointGroupGuid);
                        converter.Initialize(workspace);
                        field.PrintValueConverter = converter;
                        break;
                    }
                default:
                    // Any unknown field name falls back to a hidden int field. Because of this the
                    // method never returns null, apart from the ProxyReport case above.
                    field = new Field(fieldName, typeof(int), false);
                    break;
            }

            return field;
        }

        /// <summary>
        /// Gets the field data template.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>Returns an hard coded <see cref="T:System.Windows.DataTemplate" /> based on the specified name.</returns>
        public override DataTemplate GetFieldDataTemplate(string fieldName)
        {
            // Only the event timestamp gets a custom template; every other field keeps the base
            // template.
            if (fieldName == AssetEventDataSet.EventTimestamp)
            {
                //Create the template that will display the time
                DataTemplate template = new DataTemplate();

                //Setup the text block
                FrameworkElementFactory imageFactory = new FrameworkElementFactory(typeof(TextBlock));

                Binding imageBinding = new Binding();
                // The binding has no path, so the converter receives the whole row and reads the
                // column given by fieldName, turning the UTC value into text in the workspace's
                // display format.
                imageBinding.Converter = new UtcTimeToStringConverter(Workspace, fieldName);
                imageFactory.SetBinding(TextBlock.TextProperty, imageBinding);

                //Create the grid.
                FrameworkElementFactory gridFactory = new FrameworkElementFactory(typeof(Grid));
                template.VisualTree = gridFactory;

                //Add the children in the grid.
                template.VisualTree.AppendChild(imageFactory);

                return template;
            }
            else
            {
                return base.GetFieldDataTemplate(fieldName);
            }
        }
    }
}
