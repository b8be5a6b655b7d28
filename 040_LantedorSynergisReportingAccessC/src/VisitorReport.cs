/*
 * Runs the visitor report as an asynchronous query. Execute copies the VisitorReportFilter
 * criteria into a VisitorPageQuery, raises Querying, and starts the query on the proxy's
 * VisitorManager, keeping the returned cookie. The completion handler, attached in SubscribeProxy
 * and detached in UnsubscribeProxy, drops results whose id does not match that cookie. On success
 * it turns the returned visitors into a one-column table of distinct GUIDs and hands it to
 * VisitorReportResult to merge; on failure it reports an error. GetField builds the visitor column
 * definitions on demand.
 */
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Common.Interfaces.Services.Persistences;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Workspace.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Field = Lantedor.Synergis.Windows.Data.Fields.Field;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <inheritdoc />
    [ReportAttribute("{616BEAE9-6F94-4647-B975-37F4AE1DD694}",
        1032, 
        "{789E8929-5211-47bc-B834-2F27513D332C}", 
        Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.Visitor,
        Lantedor.AccessControl.Resources.Images.LargeImage.VisitorReport_32, 
        3855, 
        7046,
        TechnologyType.Synergis)]
    [DrillDown(EntityType.Visitor)]
    [ExportFullReport(false)]
    [FeatureAvailability("F0480462-076C-4C68-82FC-238DA393E868")]
    [PrivilegeSecurity("{808CF8A9-6A61-4c3c-B896-661FE54E455D}")]
    public class VisitorReport : AccessControlReport
    {
        /// <summary>
        /// These names are the column names that VisitorReportResult and VisitorManagerReportResult
        /// insert, and the GetField switch matches on them, so changing a value renames the column
        /// in every one of those places.
        /// </summary>
        public const string GuestGuidField = "GuestGuid";
        public const string GuestFirstNameField = "GuestFirstName";
        public const string GuestLastNameField = "GuestLastName";
        public const string ArrivalTimeField = "ArrivalTime";
        public const string DepartureTimeField = "DepartureTime";
        public const string VisitorCheckinDateField = "VisitorCheckinDate";
        public const string VisitorCheckoutDateField = "VisitorCheckoutDate";
        public const string VisitorEscortField = "VisitorEscort";

        /// <summary>
        /// The cast yields null if the base filter is of another type. CreateReportFilter below
        /// creates a VisitorReportFilter, which is what makes this property non-null.
        /// </summary>
        public VisitorReportFilter Filter
        {
            get
            {
                return base.Filter as VisitorReportFilter;
            }
        }

        /// <summary>
        /// Gets the report result.
        /// </summary>
        public new VisitorReportResult Result
        {
            get
            {
                // Hides the base Result with the typed one. It relies on CreateReportResult
                // returning a VisitorReportResult.
                return base.Result as VisitorReportResult;
            }
        }

        #region [Methods : Public]

        /// <summary>
        /// The querying event which occurs before beginning query.
        /// </summary>
        public event EventHandler Querying;

        /// <summary>
        /// Executes query
        /// </summary>
        public override void Execute()
        {
            // The query object is read only after base.Execute. The cast expects the
            // VisitorPageQuery that CreateReportQuery builds.
            base.Execute();

            VisitorPageQuery cardholderPageQuery = this.ReportQuery as VisitorPageQuery;
            this.ApplyFilter(cardholderPageQuery);

            // Querying handlers run after the filter has been copied into the query and before the
            // request is sent. When there is no VisitorManager, no request is sent and no cookie
            // is stored, so the completion handler has nothing to match.
            this.OnQuerying();
            if (Proxy != null && Proxy.VisitorManager != null)
            {
                // The stored cookie is what VerifyCookie compares with the completion event's
                // UniqueId, so results from other or older queries are ignored.
                this.Cookie = Proxy.VisitorManager.BeginVisitorQuery(cardholderPageQuery);
            }
        }

        #endregion [Methods : Public]

        #region [Methods : Protected]

        /// <summary>
        /// Applies filter to query
        /// </summary>
        /// <param name="query">Query to which to apply the filter</param>
        protected virtual void ApplyFilter(VisitorPageQuery query)
        {
            // Each criterion is copied only when it is non-null, so filters the user left unset
            // keep the query's own defaults.
            VisitorReportFilter filter = Filter;

            if (filter.FirstName != null)
            {
                StringCriteria firstName = filter.FirstName;
                query.FirstName = firstName.Value;
                query.FirstNameSearchMode = firstName.SearchMode;
            }
            if (filter.LastName != null)
            {
                StringCriteria lastName = filter.LastName;
                query.LastName = lastName.Value;
                query.LastNameSearchMode = lastName.SearchMode;
            }
            if (filter.ArrivalTime != null)
            {
                // Arrival maps to ActivationDate and departure to ExpirationDate. These are the
                // same visitor properties the result reads back into the Arrival and Departure
                // columns.
                query.ActivationDate = FlattenTime(filter.ArrivalTime);
            }
            if (filter.DepartureTime != null)
            {
                query.ExpirationDate = FlattenTime(filter.DepartureTime);
            }
            if (filter.State != null)
            {
                if (filter.State.ItemsList != null && filter.State.ItemsList.Count > 0)
                {
                    // Checkin and Checkout both selected means no restriction (NotSet); otherwise
                    // the first selected state is used. For example, [Checkout] gives Checkout and
                    // [Checkin, Checkout] gives NotSet. An empty list leaves the query untouched.
                    if (filter.State.ItemsList.Contains(VisitorState.Checkin) && filter.State.ItemsList.Contains(VisitorState.Checkout))
                    {
                        query.VisitorState = VisitorState.NotSet;
                    }
                    else
                    {
                        query.VisitorState = (VisitorState)filter.State.ItemsList[0];
                    }
                }
            }
            if (filter.Escorts != null && filter.Escorts.IncludedEntities != null && filter.Escorts.IncludedEntities.Count > 0)
            {
                // AddRange appends to the query's existing escort list; it does not replace it.
                query.Escorts.AddRange(filter.Escorts.IncludedEntities);
            }
            if (filter.MandatoryEscort != null)
            {
                if (filter.MandatoryEscort.ItemsList != null && filter.MandatoryEscort.ItemsList.Count > 0)
                {
                    // The flag is set only when one of the two answers is chosen. [Yes] gives
                    // true, [No] gives false, and [No, Yes] leaves MandatoryEscort at the query's
                    // default.
                    if (!(filter.MandatoryEscort.ItemsList.Contains(AskYesNo.Yes) && filter.MandatoryEscort.ItemsList.Contains(AskYesNo.No)))
                    {
                        query.MandatoryEscort = (AskYesNo)filter.MandatoryEscort.ItemsList[0] == AskYesNo.Yes;
                    }
                }
            }
            if (filter.CustomFields != null)
            {
                // Custom field filter values are appended to the query's existing list.
                query.CustomFieldValues.AddRange(filter.CustomFields.FilterValues);
            }
        }

        /// <summary>
        /// Creates a report query.
        /// </summary>
        /// <returns>The report query.</returns>
        protected override IQuery CreateReportQuery()
        {
            VisitorPageQuery query = new VisitorPageQuery();
            // The result cap comes from the report's MaximumResultCount.
            query.MaxResultsCount = base.MaximumResultCount;
            return query;
        }

        /// <summary>
        /// Raises the <see cref="Querying"/> event.
        /// </summary>
        private void OnQuerying()
        {
            // The null check skips the call when no handler is attached.
            if (Querying != null)
            {
                SafeInvoke(Querying, this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the field.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>The field, or null if it's not available.</returns>
        public override Common.Interfaces.Reporting.IField GetField(string fieldName)
        {
            IField field;
            // A field that is already registered is returned through the base. Otherwise a
            // definition is built here for the visitor columns, or taken from the base for any
            // other name, and registered with InsertField when it is non-null.
            if (this.ContainsField(fieldName))
            {
                field = base.GetField(fieldName);
            }
            else
            {
                FieldConverter converter;
                switch (fieldName)
                {
                    case GuestFirstNameField:
                        field = new Field(fieldName, typeof(string), true, 237);
                        break;
                    case GuestLastNameField:
                        field = new Field(fieldName, typeof(string), true, 238);
                        break;
                    case ArrivalTimeField:
                        // Each DateTime column gets one UtcTimeToStringConverter instance. The
                        // chained assignment shares that instance between display and printing.
                        field = new Field(fieldName, typeof(DateTime), true, 1731)
                        {
                            DisplayValueConverter = converter = new UtcTimeToStringConverter(Workspace, fieldName),
                            PrintValueConverter = converter,
                        };
                        break;
                    case DepartureTimeField:
                        field = new Field(fieldName, typeof(DateTime), true, 828)
                        {
                            DisplayValueConverter = converter = new UtcTimeToStringConverter(Workspace, fieldName),
                            PrintValueConverter = converter,
                        };
                        break;
                    case VisitorCheckinDateField:
                        // The check-in and check-out headers are passed as localized text from
                        // TLanguage, while the name and time columns above pass a bare resource
                        // id.
                        field = new Field(fieldName, typeof(DateTime), true, TLanguage.GetString(3926))
                        {
                            DisplayValueConverter = converter = new UtcTimeToStringConverter(Workspace, fieldName),
                            PrintValueConverter = converter,
                        };
                        break;
                    case VisitorCheckoutDateField:
                        field = new Field(fieldName, typeof(DateTime), true, TLanguage.GetString(4521))
                        {
                            DisplayValueConverter = converter = new UtcTimeToStringConverter(Workspace, fieldName),
                            PrintValueConverter = converter,
                        };
                        break;
                    case VisitorEscortField:
                        // The column is declared as string here, as the result classes fill it
                        // with the escort's name as a string.
                        field = new Field(fieldName, typeof(string), true, TLanguage.GetString(1164));
                        break;
                    // This literal must match the EscortMandatory column name used by both result
                    // classes. It is a string column because those classes store localized text in
                    // it.
                    case "EscortMandatory":
                        field = new Field(fieldName, typeof(String), true, TLanguage.GetString(10047));
                        break;
                    default:
                        // The base may return null for an unknown name. A null field is returned
                        // without being registered.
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
        /// Subscribes to proxy events.
        /// </summary>
        protected override void SubscribeProxy()
        {
            base.SubscribeProxy();

            if (this.Proxy != null && this.Proxy.VisitorManager != null)
            {
                // The same method group is removed in UnsubscribeProxy, so the two overrides must
                // stay paired to avoid a duplicate or leftover handler.
                this.Proxy.VisitorManager.VisitorQueryCompleted += OnWfVisitorVisitorQueryCompleted;
            }
        }

        /// <summary>
        /// Unsubscribes to proxy events.
        /// </summary>
        protected override void UnsubscribeProxy()
        {
            base.UnsubscribeProxy();

            if (this.Proxy != null && this.Proxy.VisitorManager != null)
            {
                this.Proxy.VisitorManager.VisitorQueryCompleted -= OnWfVisitorVisitorQueryCompleted;
            }
        }

        protected override ReportFilterBase CreateReportFilter()
        {
            // This filter type is what the Filter property casts to and what ApplyFilter reads.
            return new VisitorReportFilter();
        }

        protected override ReportResultBase CreateReportResult()
        {
            // This result type is what the Result property casts to. It supplies the GuestGuid
            // renaming and the visitor column merge.
            return new VisitorReportResult();
        }

        protected override void InsertDefaultFields()
        {
            // These are the default visible columns in display order, followed by the visitor
            // custom fields. The rows are then sorted by guest first name in ascending order.
            this.InsertField(GuestFirstNameField, true);
            this.InsertField(GuestLastNameField, true);
            this.InsertField("CardholderPicture", true, true);
            this.InsertField(ArrivalTimeField, true);
            this.InsertField(DepartureTimeField, true);
            this.InsertField(VisitorCheckinDateField, true);
            this.InsertField(VisitorCheckoutDateField, true);
            this.InsertField(VisitorEscortField, true);
            this.InsertField("EscortMandatory", true);
            this.AddCorrespondingCustomFields(EntityType.Visitor);
            this.Result.SortDescriptions.Add(new SortDescription(GuestFirstNameField, ListSortDirection.Ascending));
        }

        #endregion [Methods : Protected]

        #region Event handlers

        /// <summary>
        /// Called when a visitor query is completed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments containing the result of the operation</param>
        private void OnWfVisitorVisitorQueryCompleted(object sender, VisitorQueryCompletedEventArgs e)
        {
            // A stale or foreign result returns here without raising DataReceived or Completed.
            if (!this.VerifyCookie(e.UniqueId))
            {
                return;
            }
            if (e.Success)
            {
                using (var visitor = new DataTable())
                {
                    // The single column is named Guid because VisitorReportResult.RenameColumn
                    // turns that name into GuestGuid, the name its merge methods react to.
                    visitor.Columns.Add("Guid", typeof(Guid));
                    // The HashSet removes duplicate GUIDs: a visitor returned twice produces one
                    // row.
                    var guids = new HashSet<Guid>();
                    foreach (IVisitorInfo info in e.ReturnedVisitors)
                    {
                        guids.Add(info.Guid);
                    }

                    foreach (Guid guid in guids)
                    {
                        visitor.Rows.Add(guid);
                    }

                    // The using block disposes the temporary table once MergeResult returns.
                    Result.MergeResult(visitor);
                }
                // DataReceived is raised only on the success path.
                this.OnDataReceived(new DataReceivedEventArgs());
            }
            else
            {
                // The message prefers the error's Origin text. Without it, the message is looked
                // up from ResourceId unless that is -1, and otherwise stays empty.
                var description = string.Empty;
                if (e.Error.Origin != null)
                {
                    description = e.Error.Origin.ToString();
                }
                else if (e.Error.ResourceId != -1)
                {
                    description = TLanguage.GetString(e.Error.ResourceId);
                }

                this.ThrowError(new ReportQueryError(ReportError.SpecificError, description));
            }
            // Completion is raised after both the success and the error branch, but not after the
            // stale-cookie return above.
            this.OnCompleted();
        }

        #endregion Event handlers
    }
}
