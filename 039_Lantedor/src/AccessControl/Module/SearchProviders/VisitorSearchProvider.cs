/*
 * Runs searches restricted to visitors through the cardholder page query and shapes the result
 * table. The constructor and InitializeQueryParameters narrow the query to visitors, and FillQuery
 * copies name and date criteria into it. DefineFields and GetField declare the visitor columns.
 * Afterwards RenameColumn turns the returned Guid column into GuestGuid, which is also
 * IdColumnName. MergeAssociatedColumns and MergeCustomFieldsColumns key on that name to add
 * columns filled from each visitor cached by the proxy's VisitorManager.
 */
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Platform.Windows.Controls.Search.Filters;
using Lantedor.Platform.Windows.Controls.Search.Providers;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.Synergis.Windows.Data.Search;
using System;
using System.Data;
using System.Linq;
using TLanguage = Lantedor.Sentinel.Resources.TLanguage;

namespace Lantedor.AccessControl.Module.SearchProviders
{
    /// <summary>
    /// The attribute ties this provider to EntityType.Visitor, while the query it drives is the
    /// cardholder page query.
    /// </summary>
    [EntitySearchProvider(EntityType.Visitor)]
    public sealed class VisitorSearchProvider : SearchProvider<CardholderPageQuery>
    {
        /// <summary>
        /// These column names are shared by GetField, DefineFields and the merge methods, so
        /// changing one string changes the column in all of them.
        /// </summary>
        public const string ArrivalTimeField = "ArrivalTime";
        public const string DepartureTimeField = "DepartureTime";
        public const string GuestFirstNameField = "GuestFirstName";
        public const string GuestGuidField = "GuestGuid";
        public const string GuestLastNameField = "GuestLastName";
        public const string VisitorCheckinDateField = "VisitorCheckinDate";
        public const string VisitorCheckoutDateField = "VisitorCheckoutDate";

        public VisitorSearchProvider()
        {
            // Visitor is added to the query's entity types at construction, before any FillQuery
            // call.
            this.Query.EntityTypes.Add(EntityType.Visitor);
        }

        public override string IdColumnName
        {
            get
            {
                // Rows are identified by GuestGuid, the name RenameColumn gives to the returned
                // Guid column.
                return GuestGuidField;
            }
        }

        public override ISearchFilter SearchFilter
        {
            get
            {
                // A new filter is built and initialized on every read, so two reads of this
                // property return separate instances.
                var searchFilter = new VisitorSearchFilter();
                searchFilter.Initialize(this.Workspace);
                return searchFilter;
            }
        }

        public override void FillQuery()
        {
            // The base values are filled first, and the visitor-only flag and criteria below are
            // set on top of them.
            base.FillQuery();

            CardholderPageQuery query = this.Query;

            query.VisitorsOnly = true;

            //First Name
            if (this.SearchFields.ContainsKey("FirstName"))
            {
                var filter = (this.SearchFields["FirstName"].Value as StringCriteria);
                // A name that is empty or only whitespace is ignored and leaves the query's name
                // unset. For example, "  " trims to empty and is skipped, while " Ann" is stored
                // untrimmed, leading space included.
                if (!string.IsNullOrEmpty(filter.Value.Trim()))
                {
                    query.FirstNameSearchMode = filter.SearchMode;
                    query.FirstName = filter.Value;
                }
            }

            //Last Name
            if (this.SearchFields.ContainsKey("LastName"))
            {
                var filter = (this.SearchFields["LastName"].Value as StringCriteria);
                if (!string.IsNullOrEmpty(filter.Value.Trim()))
                {
                    query.LastNameSearchMode = filter.SearchMode;
                    query.LastName = filter.Value;
                }
            }

            if (this.SearchFields.ContainsKey("CardholderActivationDate"))
            {
                // Both dates go through FlattenTime before they reach the query.
                query.ActivationDate = this.FlattenTime(this.SearchFields["CardholderActivationDate"].Value as DateTimeCriteria);
            }

            if (this.SearchFields.ContainsKey("CardholderExpirationDate"))
            {
                query.ExpirationDate = this.FlattenTime(this.SearchFields["CardholderExpirationDate"].Value as DateTimeCriteria);
            }
        }

        /// <summary>
        /// Returns a field by name and creates the visitor-specific fields on first request. Each
        /// created field is inserted, so later calls take the ContainsField branch and get the
        /// stored instance.
        /// </summary>
        public override IField GetField(string fieldName)
        {
            IField field;

            if (this.ContainsField(fieldName))
            {
                field = base.GetField(fieldName);
            }
            else
            {
                // Each date field gets one UtcTimeToStringConverter, shared by display and print,
                // so both render the same text. The string fields need no converter.
                switch (fieldName)
                {
                    case VisitorSearchProvider.GuestFirstNameField:
                        field = new Field(fieldName, typeof(string), true, 237);   // First name
                        break;
                    case VisitorSearchProvider.GuestLastNameField:
                        field = new Field(fieldName, typeof(string), true, 238);   // Last name
                        break;
                    case VisitorSearchProvider.ArrivalTimeField:
                        var arrivalField = new Field(fieldName, typeof(DateTime), true, 1731);             // Activation date
                        arrivalField.DisplayValueConverter = arrivalField.PrintValueConverter = new UtcTimeToStringConverter(this.Workspace, fieldName);
                        field = arrivalField;
                        break;
                    case VisitorSearchProvider.DepartureTimeField:
                        var departureField = new Field(fieldName, typeof(DateTime), true, 828);              // Expiration date
                        departureField.DisplayValueConverter = departureField.PrintValueConverter = new UtcTimeToStringConverter(this.Workspace, fieldName);
                        field = departureField;
                        break;
                    case VisitorSearchProvider.VisitorCheckinDateField:
                        // Unlike the cases above, check-in and check-out pass an already resolved
                        // TLanguage string instead of a numeric resource id.
                        var checkinField = new Field(fieldName, typeof(DateTime), true, TLanguage.GetString(3926));            // Check-In Date
                        checkinField.DisplayValueConverter = checkinField.PrintValueConverter = new UtcTimeToStringConverter(this.Workspace, fieldName);
                        field = checkinField;
                        break;
                    case VisitorSearchProvider.VisitorCheckoutDateField:
                        var checkoutField = new Field(fieldName, typeof(DateTime), true, TLanguage.GetString(4521));            // Check-Out Date
                        checkoutField.DisplayValueConverter = checkoutField.PrintValueConverter = new UtcTimeToStringConverter(this.Workspace, fieldName);
                        field = checkoutField;
                        break;
                    default:
                        // Unknown names fall back to the base lookup, and a non-null result is
                        // inserted here as well.
                        field = base.GetField(fieldName);
                        break;
                }
                if (field != null)
                {
                    this.InsertField(field);
                }
            }


            return field;
        }

        /// <summary>
        /// Rebuilds the default column set: it clears the fields, inserts the seven visitor columns
        /// in this order, and then adds the visitor custom fields.
        /// </summary>
        protected override void DefineFields()
        {
            this.ClearFields();
            this.InsertField(VisitorSearchProvider.GuestFirstNameField, true);
            this.InsertField(VisitorSearchProvider.GuestLastNameField, true);
            this.InsertField("CardholderPicture", true, true);
            this.InsertField(VisitorSearchProvider.ArrivalTimeField, true);
            this.InsertField(VisitorSearchProvider.DepartureTimeField, true);
            this.InsertField(VisitorSearchProvider.VisitorCheckinDateField, true);
            this.InsertField(VisitorSearchProvider.VisitorCheckoutDateField, true);
            this.AddCorrespondingCustomFields(EntityType.Visitor);
        }

        protected override void InitializeQueryParameters(EntityPageQuery query)
        {
            base.InitializeQueryParameters(query);
            // The OR keeps the flags the base set and adds the active-state and visitors flags.
            query.ValidFlag |= (ValidFlags.ActiveState | ValidFlags.Visitors);
        }

        /// <summary>
        /// When the merged column is GuestGuid, this adds the seven visitor columns and fills them
        /// per row from the cached visitor. The base merge runs afterwards for every column, and
        /// its result is returned.
        /// </summary>
        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            if (dataTable == null) throw new ArgumentNullException("dataTable");
            if (dataColumn.ColumnName == VisitorSearchProvider.GuestGuidField)
            {
                DataColumn fColumn = this.InsertColumn(dataTable, VisitorSearchProvider.GuestFirstNameField, typeof(string));
                DataColumn lColumn = this.InsertColumn(dataTable, VisitorSearchProvider.GuestLastNameField, typeof(string));
                DataColumn arrivalColumn = this.InsertColumn(dataTable, VisitorSearchProvider.ArrivalTimeField, typeof(DateTime));
                DataColumn departureColumn = this.InsertColumn(dataTable, VisitorSearchProvider.DepartureTimeField, typeof(DateTime));
                DataColumn checkInColumn = this.InsertColumn(dataTable, VisitorSearchProvider.VisitorCheckinDateField, typeof(DateTime));
                DataColumn checkOutColumn = this.InsertColumn(dataTable, VisitorSearchProvider.VisitorCheckoutDateField, typeof(DateTime));
                DataColumn pColumn = this.InsertColumn(dataTable, "CardholderPicture", typeof(Guid));

                // A row keeps its new cells empty when its id cell is not a Guid (for example
                // DBNull), when no proxy or VisitorManager exists, or when the visitor is not
                // cached.
                foreach (DataRow row in dataTable.Rows)
                {
                    object value = row[dataColumn.Ordinal];
                    if (value is Guid)
                    {
                        // The id passes through ApplySecurity before the cache lookup, so the
                        // visitor read is the one matching the returned guid.
                        Guid guid = this.ApplySecurity(VisitorSearchProvider.GuestGuidField, (Guid)value);

                        if (this.Proxy != null && this.Proxy.VisitorManager != null)
                        {
                            IVisitorInfo visitor = this.Proxy.VisitorManager.GetCachedVisitor(guid);
                            if (visitor != null)
                            {
                                row[fColumn.Ordinal] = visitor.FirstName;
                                row[lColumn.Ordinal] = visitor.LastName;
                                row[arrivalColumn.Ordinal] = visitor.ActivationDate;
                                row[departureColumn.Ordinal] = visitor.ExpirationDate;
                                row[checkInColumn.Ordinal] = visitor.CheckinDate;
                                row[checkOutColumn.Ordinal] = visitor.CheckoutDate;
                                row[pColumn.Ordinal] = visitor.Picture;
                            }
                        }
                    }
                }
            }
            return base.MergeAssociatedColumns(dataTable, dataColumn);
        }

        /// <summary>
        /// For the GuestGuid column, this adds one column per visitor custom field marked
        /// ShowInReports and returns true. Any other column returns false with no change, and a
        /// column absent from the table throws.
        /// </summary>
        protected override bool MergeCustomFieldsColumns(DataTable dataTable, DataColumn dcColumn)
        {
            if (dataTable == null) throw new ArgumentNullException("dataTable");
            if (!dataTable.Columns.Contains(dcColumn.ColumnName))
            {
                throw new Exception("The column is not part of the data table");
            }

            if (dcColumn.ColumnName == VisitorSearchProvider.GuestGuidField)
            {
                // Custom fields form the outer loop, so each row's visitor is looked up once per
                // field; 3 fields over 100 rows means 300 cache lookups.
                foreach (ICustomField customField in Lantedor.Platform.Common.Core.CustomFields.CustomFieldHelper.GetRelatedCustomFields(this.Proxy, EntityType.Visitor).Where(cf => cf.ShowInReports))
                {
                    DataColumn customFieldColumn = this.InsertCustomFieldColumn(dataTable, customField, EntityType.Visitor);

                    foreach (DataRow row in dataTable.Rows)
                    {
                        object value = row[dcColumn.Ordinal];
                        if (value is Guid)
                        {
                            Guid guid = (Guid)value;
                            if (this.Proxy != null && this.Proxy.VisitorManager != null)
                            {
                                IVisitorInfo visitor = this.Proxy.VisitorManager.GetCachedVisitor(guid);
                                if (visitor != null)
                                {
                                    object customValue = visitor.CustomFields[customField.Guid];

                                    // Each cell holds a wrapper that carries the visitor guid, the
                                    // field guid and the value, rather than the raw value.
                                    var wrapper = new Lantedor.Platform.Common.Core.CustomFields.CustomFieldValueWrapper(visitor.Guid, customField.Guid, customValue);
                                    row[customFieldColumn.Ordinal] = wrapper;
                                }
                            }
                        }
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Renames the query's Guid column to GuestGuid so IdColumnName and both merge methods
        /// recognize it. Other columns go to the base rename.
        /// </summary>
        protected override void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
            if (dataTable == null) throw new ArgumentNullException("dataTable");
            string column = dataColumn.ColumnName;

            if (column == "Guid")
            {
                dataColumn.ColumnName = VisitorSearchProvider.GuestGuidField;
            }
            else
            {
                base.RenameColumn(dataTable, dataColumn);
            }
            base.RenameColumn(dataTable, dataColumn);
        }
    }
}
