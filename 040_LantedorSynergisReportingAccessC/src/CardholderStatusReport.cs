/*
 * Builds and runs the cardholder status report. A CardholderStatusReportFilter is turned into a
 * CardholderPageQuery, sent through the proxy's entity manager, and the returned cardholder Guids
 * are merged into the report result. CreateReportQuery sets the status, picture, credential status
 * and sharing constraints when the query is created. Execute later applies the remaining criteria
 * through ApplyFilter, which may first run a blocking unused-cards report query and narrow the
 * cardholders to its Guids. Each request stores a Cookie that the result handlers check with
 * VerifyCookie. For full exports, results arrive in pages of 2000, and the next page is requested
 * while a reply holds more than that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.Synergis.Reporting.AccessControl;

[Lantedor.Synergis.Common.Config.Enumerations.FeatureAvailability(new string[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
[Epsilon.Common.Interfaces.Tasks.TaskConfiguration(new ApplicationType[] { ApplicationType.Sentinel, ApplicationType.MonitorConsole })]
[ExportFullReport(enabled: true)]
[Report("{E2DCB8ED-2654-459a-B1DF-F67AB0C2CEB7}", 1146u, "{340CEF30-B673-48de-A568-5C5E7FD6770B}", Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.Cardholder, Lantedor.AccessControl.Resources.Images.LargeImage.CardholderStatus, 2850u, 7071u, TechnologyType.AccessControl)]
[PrivilegeSecurity(new string[] { "631856a9-cb26-4961-a287-19dd930699d3" })]
public class CardholderStatusReport : AccessStatusReportBase, IEntityManagementReport
{
	public const string MemberOfField = "MemberOf";

	public const string AccessStatusField = "CardholderAccessStatus";

	public const string DescriptionField = "CardholderDescription";

	public const string CardholderLastAccessPointResult = "CardholderLastAccessPointResult";

	// The same value appears as a literal in SetQueryPageSize and OnProxyEntityQueryCompleted, so
	// those places do not read this constant.
	public const int FullExportPageSize = 2000;

	// Stays false unless Initialize finds an administrator proxy whose system configuration
	// license has ThreatLevel set. It controls both the SecurityClearance default column and the
	// extra entity query in OnProxyReportQueryResult.
	public bool IsSecurityClearanceAvailable { get; private set; }

	public event EventHandler Querying;

	// Raised just before every BeginEntityQuery, both for the first page in Execute and for each
	// later page in ExecuteQueryNextPage.
	private void OnQuerying()
	{
		if (Querying != null)
		{
			SafeInvoke(Querying, this, EventArgs.Empty);
		}
	}

	public override void Execute()
	{
		// The page size is set and the filter is applied only after the base has run. The query
		// started here is the one later matched against the cookie stored below.
		base.Execute();
		// Expects ReportQuery to be the CardholderPageQuery built by CreateReportQuery.
		var query = (base.ReportQuery as Lantedor.Sentinel.Common.DataSet.EntityQuery.CardholderPageQuery)!;
		if (base.IsExportFullReport)
		{
			SetQueryPageSize();
		}
		// ApplyFilter returns false after it has already completed the report, for example on an
		// unused-cards error, timeout or empty match, so no entity query is started in that case.
		if (ApplyFilter(query))
		{
			OnQuerying();
			// Replies carry an id that the handlers compare to this cookie, so only answers to the
			// latest request are processed.
			base.Cookie = base.Proxy.EntityManager.BeginEntityQuery(query);
		}
	}

	public override IField? GetField(string fieldName)
	{
		IField? result;
		// Fields already inserted are returned from the report's own set. Otherwise a field is
		// built, inserted and so found by ContainsField on the next call.
		if (ContainsField(fieldName))
		{
			result = base.GetField(fieldName);
		}
		else
		{
			FieldConverter? print;
			switch (fieldName)
			{
			case "CardholderActivationDate":
				// One converter instance serves as both display and print converter for each date
				// column.
				result = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(DateTime), readOnly: true, TLanguage.GetString(1731))
				{
					DisplayValueConverter = (print = new Lantedor.Synergis.Windows.Data.Converters.UtcTimeToStringConverter(base.Workspace, fieldName)),
					PrintValueConverter = print
				};
				break;
			case "CardholderExpirationDate":
				result = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(DateTime), readOnly: true, TLanguage.GetString(830))
				{
					DisplayValueConverter = (print = new Lantedor.Synergis.Windows.Data.Converters.UtcTimeToStringConverter(base.Workspace, fieldName)),
					PrintValueConverter = print
				};
				break;
			case "CardholderUnusedCards":
				result = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(DateTime), readOnly: true, TLanguage.GetString(13441))
				{
					DisplayValueConverter = (print = new Lantedor.Synergis.Windows.Data.Converters.UtcTimeToStringConverter(base.Workspace, fieldName)),
					PrintValueConverter = print
				};
				break;
			case DescriptionField:
				result = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), readOnly: true, 118);
				break;
			case "ExternalSystemName":
				result = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), readOnly: true, 2529, "ExternalSystemImageAndNameDataTemplate");
				break;
			case "CardholderLastAccessPointResult":
				result = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), readOnly: true, 1897);
				break;
			case "MemberOf":
				result = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), readOnly: true, 145);
				break;
			case "SecurityClearance":
				result = new Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(int), IsSecurityClearanceAvailable, 9015);
				break;
			default:
				result = base.GetField(fieldName);
				break;
			}
			// A null from the base default case is not inserted, so an unknown name keeps
			// returning null and is retried on each call.
			if (result != null)
			{
				InsertField(result);
			}
		}
		return result;
	}

	public override void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
	{
		base.Initialize(workspace);
		// Non-administrators never read the license, so security clearance stays unavailable for
		// them. A missing entity or license also leaves it false.
		if (base.Proxy.IsAdministrator)
		{
			Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOSystemConfiguration entity = base.Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOSystemConfiguration>(Lantedor.Synergis.Common.Guids.SystemConfiguration);
			if (entity?.License != null)
			{
				IsSecurityClearanceAvailable = entity.License.ThreatLevel;
			}
		}
	}

	protected virtual bool ApplyFilter(Lantedor.Sentinel.Common.DataSet.EntityQuery.CardholderPageQuery query)
	{
		// Expects the filter created by CreateReportFilter.
		var filter = (base.Filter as CardholderStatusReportFilter)!;
		if (filter.ActivationDate != null)
		{
			query.ActivationDate = FlattenTime(filter.ActivationDate);
		}
		if (filter.ExpirationDate != null)
		{
			query.ExpirationDate = FlattenTime(filter.ExpirationDate);
		}
		// The unused-cards criterion runs as a separate report query whose cardholder Guids then
		// restrict this page query.
		if (filter.UnusedCards != null)
		{
			var unusedCardholderQuery = new Lantedor.AccessControl.DataModel.ReportQuery.UnusedCardholderReportQuery(excludeProcessed: true);
			// An absolute range is flattened directly, while a relative one is built from its
			// quantity and time unit.
			if (filter.UnusedCards.IsAbsolute)
			{
				unusedCardholderQuery.TimeRange = FlattenTime(filter.UnusedCards);
			}
			else
			{
				unusedCardholderQuery.TimeRange = Lantedor.Platform.Windows.Controls.Filters.DateTimeCriteria.FlattenRelativeTimeRange(filter.UnusedCards.Quanta, filter.UnusedCards.TimeUnit);
			}
			var reportQueryAsyncResult = (Lantedor.Synergis.Common.Interfaces.DatastoreProxy.AsyncResults.ReportQueryAsyncResult)base.Proxy.ReportManager.BeginReportQuery(unusedCardholderQuery);
			// Waits up to 120000 ms, which is two minutes, for the unused-cards query. If that
			// time elapses, a timeout error is raised and the report is completed.
			if (reportQueryAsyncResult.AsyncWaitHandle.WaitOne(120000))
			{
				// A failure raises an error whose text depends on whether the reported error is a
				// timeout, then completes the report and stops the query.
				if (!reportQueryAsyncResult.CompletionResult.Successful)
				{
					string description;
					if (reportQueryAsyncResult.CompletionResult.Error == Lantedor.Sentinel.Common.Config.Enumerations.ReportError.Error_TimeOut)
					{
						description = TLanguage.GetString(11638);
					}
					else
					{
						description = TLanguage.GetString(13446);
					}
					ThrowError(new Lantedor.Synergis.Reporting.ReportQueryError(Lantedor.Sentinel.Common.Config.Enumerations.Severity.Error, reportQueryAsyncResult.CompletionResult.Error, description, reportQueryAsyncResult.CompletionResult.SubResults));
					OnCompleted();
					return false;
				}
				// Guids from every non-null result set are combined by intersection: the first set
				// seeds the HashSet and each later one narrows it. For example, {A,B} then {B,C}
				// leaves {B}.
				if (reportQueryAsyncResult.Results.Count > 0)
				{
					HashSet<System.Guid>? hashSet = null;
					foreach (Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.ReportQueryResultReceivedEventArgs res in reportQueryAsyncResult.Results)
					{
						var result = res.Result;
						if (result != null)
						{
							var list = new List<System.Guid>();
							foreach (DataTable table in result.Tables!)
							{
								foreach (DataRow row in table.Rows)
								{
									list.Add((System.Guid)row["Guid"]);
								}
							}
							if (hashSet == null)
							{
								hashSet = new HashSet<System.Guid>();
								foreach (var item in list)
								{
									hashSet.Add(item);
								}
							}
							else
							{
								hashSet.IntersectWith(list);
							}
						}
					}
					// An empty intersection, like an empty result list below, completes the report
					// with no rows instead of running an unrestricted query.
					if (hashSet != null && hashSet.Any())
					{
						foreach (var cardholderGuid in hashSet)
						{
							query.EntityGuids.Add(cardholderGuid);
						}
					}
					else
					{
						OnCompleted();
						return false;
					}
				}
				else
				{
					OnCompleted();
					return false;
				}
			}
			else
			{
				ThrowError(new Lantedor.Synergis.Reporting.ReportQueryError(Lantedor.Sentinel.Common.Config.Enumerations.Severity.Error, Lantedor.Sentinel.Common.Config.Enumerations.ReportError.Error_TimeOut, TLanguage.GetString(11638), null));
				OnCompleted();
				return false;
			}
		}
		// First and last names are applied whenever the criterion exists, even with an empty
		// value, while the description below is skipped when its value is null or empty.
		if (filter.FirstName != null)
		{
			Lantedor.Platform.Windows.Controls.Filters.StringCriteria firstName = filter.FirstName;
			query.FirstName = firstName.Value;
			query.FirstNameSearchMode = firstName.SearchMode;
		}
		if (filter.LastName != null)
		{
			Lantedor.Platform.Windows.Controls.Filters.StringCriteria lastName = filter.LastName;
			query.LastName = lastName.Value;
			query.LastNameSearchMode = lastName.SearchMode;
		}
		if (filter.Description != null && !string.IsNullOrEmpty(filter.Description.Value))
		{
			query.Description = filter.Description.Value;
			query.DescriptionSearchMode = filter.Description.SearchMode;
		}
		// Partition filtering is used only when the named feature is available. It sets the
		// included partitions, adds the excluded ones and turns on ExpandPartitions.
		if (filter.Partition != null && Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(new string[] { "9260e773-4d06-4778-99e6-a638b2e4e6e1" }))
		{
			query.ExpandPartitions = true;
			query.Partition = filter.Partition.IncludedEntities;
			query.ExcludedPartitions.AddRange(filter.Partition.ExcludedEntities);
		}
		if (filter.Email != null)
		{
			query.Email = filter.Email.Value;
			query.EmailSearchMode = filter.Email.SearchMode;
		}
		if (filter.CredentialName != null)
		{
			query.CredentialName = filter.CredentialName.Value;
			query.CredentialNameSearchMode = filter.CredentialName.SearchMode;
		}
		if (filter.CredentialData != null)
		{
            // PIN and plate credentials are matched by a pattern on the unique ID instead of the
            // builder's query string, and without a format type.
            if (filter.CredentialData.Builder.Definition == CardIdentifierBuilder.PinCardFormatDefinition)
            {
				query.CredentialUniqueID.Add("Keypad%");
			}
            else if (filter.CredentialData.Builder.Definition == CardIdentifierBuilder.PlateCardFormatDefinition)
            {
                string searchString = "Plate";
                {
					// The plate value is looked up under a localized key. A value "ABC" gives
					// "Plate%ABC%", and no value gives "Plate%".
					if (filter.CredentialData.Builder.Values.TryGetValue(TLanguage.GetString(4365), out FormatFieldValue value))
					{
                        searchString += "%" + value + "%";
					}
					else
					{
						searchString += "%";
					}
				}
				query.CredentialUniqueID.Add(searchString);
			}
            else
            {
				// Other credential formats pass both the built query string and the format id of
				// the builder's definition.
				query.CredentialUniqueID.Add(filter.CredentialData.QueryString);
				query.CredentialFormatType.Add(filter.CredentialData.Builder.Definition.FormatID);
			}
		}
		if (filter.CardholderGroups != null)
		{
			query.CardholderGroups = filter.CardholderGroups.IncludedEntities;
		}
		if (filter.CustomFields != null)
		{
			query.CustomFields.AddRange(filter.CustomFields.FilterValues);
		}
		return true;
	}

	protected virtual void SetQueryPageSize()
	{
		// A full export starts from page 1 with 2000 rows per page; ExecuteQueryNextPage then
		// advances Page.
		if (base.ReportQuery is Lantedor.Sentinel.Common.DataSet.EntityQuery.CardholderPageQuery cardholderPageQuery)
		{
			cardholderPageQuery.PageSize = 2000;
			cardholderPageQuery.Page = 1;
		}
	}

	protected override ReportFilterBase CreateReportFilter()
	{
		return new CardholderStatusReportFilter();
	}

	protected override Lantedor.Sentinel.Common.Interfaces.ReportQuery.IQuery CreateReportQuery()
	{
		var cardholderPageQuery = new Lantedor.Sentinel.Common.DataSet.EntityQuery.CardholderPageQuery
		{
			MaxResultsCount = base.MaximumResultCount,
			ValidFlag = ValidFlags.ValidFlagIsManualValid | ValidFlags.ValidFlagIsCurrent | ValidFlags.ValidFlagShowInCardholderViews
		};
		var cardholderStatusReportFilter = base.Filter as CardholderStatusReportFilter;
		if (cardholderStatusReportFilter != null)
		{
			if (cardholderStatusReportFilter.Status != null)
			{
				cardholderPageQuery.AccessStatus = cardholderStatusReportFilter.Status.ItemsList as List<AccessStatus>;
			}
			if (cardholderStatusReportFilter.Picture != null)
			{
				var list = (cardholderStatusReportFilter.Picture.ItemsList as List<Lantedor.Platform.Windows.Controls.Search.Enumerations.SearchAssignments>)!;
				// Selecting All, or both Assigned and Unassigned, sets AssignedPicture to null.
				// Assigned alone gives true, Unassigned alone gives false, and an empty selection
				// leaves AssignedPicture untouched.
				if (list.Contains(Lantedor.Platform.Windows.Controls.Search.Enumerations.SearchAssignments.All) || (list.Contains(Lantedor.Platform.Windows.Controls.Search.Enumerations.SearchAssignments.Assigned) && list.Contains(Lantedor.Platform.Windows.Controls.Search.Enumerations.SearchAssignments.Unassigned)))
				{
					cardholderPageQuery.AssignedPicture = null;
				}
				else if (list.Contains(Lantedor.Platform.Windows.Controls.Search.Enumerations.SearchAssignments.Assigned))
				{
					cardholderPageQuery.AssignedPicture = true;
				}
				else if (list.Contains(Lantedor.Platform.Windows.Controls.Search.Enumerations.SearchAssignments.Unassigned))
				{
					cardholderPageQuery.AssignedPicture = false;
				}
			}
			if (cardholderStatusReportFilter.CredentialStatus != null)
			{
				cardholderPageQuery.CredentialStatus = cardholderStatusReportFilter.CredentialStatus.ItemsList as List<AccessStatus>;
			}
			if (cardholderStatusReportFilter.SharingCriteria != null)
			{
				// Shared requires the Shared state to be on. The override state is constrained
				// only when SharedOverrideSearch is set, and non-shared requires Shared to be off.
				if (cardholderStatusReportFilter.SharingCriteria.Shared)
				{
					cardholderPageQuery.State.StateMustBeOn(States.Shared);
					if (cardholderStatusReportFilter.SharingCriteria.SharedOverrideSearch)
					{
						if (cardholderStatusReportFilter.SharingCriteria.SharedOverride)
						{
							cardholderPageQuery.State.StateMustBeOn(States.SharedOverride);
						}
						else
						{
							cardholderPageQuery.State.StateMustBeOff(States.SharedOverride);
						}
					}
				}
				else
				{
					cardholderPageQuery.State.StateMustBeOff(States.Shared);
				}
			}
		}
		// Set after the filter handling, so no criterion above can leave VisitorsOnly with a
		// value.
		cardholderPageQuery.VisitorsOnly = null;
		return cardholderPageQuery;
	}

	protected override ReportResultBase CreateReportResult()
	{
		return new CardholderStatusReportResult();
	}

	protected override void InsertDefaultFields()
	{
		InsertField("CardholderFirstName", isVisible: true);
		InsertField("CardholderLastName", isVisible: true);
		InsertField("CardholderPicture", true, isPublic: true);
		InsertField("CardholderStatus", isVisible: true);
		InsertField("CardholderName", isVisible: true);
		InsertField("MemberOf", isVisible: true);
		InsertField("CardholderEmail", isVisible: true);
		InsertField("CardholderActivationDate", isVisible: false);
		InsertField("CardholderExpirationDate", isVisible: false);
		InsertField("ExternalSystemGuid", isVisible: false);
		InsertField("ExternalSystemName", isVisible: false);
		InsertField("CardholderLastAccessPointResult", isVisible: true);
		// IsSecurityClearanceAvailable is set in Initialize after base.Initialize returns, so this
		// column is added only if InsertDefaultFields runs after that point.
		if (IsSecurityClearanceAvailable)
		{
			InsertField("SecurityClearance", isVisible: false);
		}
		AddCorrespondingCustomFields(EntityType.Cardholder);
		AddCorrespondingCustomFields(EntityType.Visitor);
		// CardholderGuid and GuestGuid are inserted without a visibility argument. Rows are sorted
		// by CardholderName ascending.
		InsertField("CardholderGuid");
		InsertField("GuestGuid");
		Result.SortDescriptions.Add(new SortDescription("CardholderName", ListSortDirection.Ascending));
	}

	protected override void OnProxyReportQueryResult(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.ReportQueryResultReceivedEventArgs e)
	{
		if (!VerifyCookie(e.MessageId))
		{
			return;
		}
		// When security clearance is available, every Guid found in a CardholderGuid column is
		// gathered into one entity query for current cardholders. The query runs before the base
		// handles the result.
		if (e.Result != null && e.Result.Tables!.Count > 0 && IsSecurityClearanceAvailable)
		{
			var entityGuidQuery = new Lantedor.Sentinel.Common.DataSet.EntityQuery.EntityGuidQuery();
			foreach (DataTable table in e.Result.Tables)
			{
				// Tables without a CardholderGuid column are skipped, and non-Guid cells such as
				// DBNull are ignored.
				if (!table.Columns.Contains("CardholderGuid"))
				{
					continue;
				}
				foreach (DataRow row in table.Rows)
				{
					if (row["CardholderGuid"] is System.Guid item)
					{
						entityGuidQuery.AddQuery(item, EntityType.Cardholder, ValidFlags.ValidFlagIsCurrent);
					}
				}
			}
			// The entity query runs only if at least one Guid was gathered.
			if (entityGuidQuery.QueryData!.Count > 0)
			{
				base.Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);
			}
		}
		base.OnProxyReportQueryResult(sender, e);
		// Progress, source and state from the proxy reply are passed on to DataReceived listeners
		// after the base has processed the result.
		Lantedor.Synergis.Reporting.DataReceivedEventArgs args = new(e.Progress, e.QueryResultSource!, e.ProgressState!);
		OnDataReceived(args);
	}

	protected override void OnProxyEntityQueryCompleted(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityQueryCompletedEventArgs args)
	{
		// Each entity id becomes a row of a one-column Guid table, the shape that both the merge
		// and ArrangeDataTableFromEntityPageQuery receive.
		var dataTable = new DataTable();
		dataTable.Columns.Add("Guid", typeof(System.Guid));
		foreach (var result in args.Result)
		{
			dataTable.Rows.Add(result);
		}
		// A reply larger than 2000 rows is read as meaning another page follows. For example, 2001
		// Guids on page 1 drop the last row, merge 2000 and request page 2. A Page of -1 or a
		// PageSize of int.MaxValue - 1 skips paging.
		if (base.ReportQuery is Lantedor.Sentinel.Common.DataSet.EntityQuery.CardholderPageQuery cardholderPageQuery && cardholderPageQuery.Page != -1 && cardholderPageQuery.PageSize != int.MaxValue - 1 && args.Result.Count > 2000)
		{
			// Inside the paging branch, a reply with a stale cookie or one outside a full export
			// is not merged or passed on.
			if (VerifyCookie(args.UniqueId) && base.IsExportFullReport)
			{
				// The row at index Count - 1 is the last one added, so exactly the surplus row
				// beyond 2000 is removed.
				dataTable.Rows.RemoveAt(args.Result.Count - 1);
				base.Result.MergeResult(dataTable);
				dataTable.Dispose();
				OnDataReceived(new Lantedor.Synergis.Reporting.DataReceivedEventArgs());
				ExecuteQueryNextPage();
			}
		}
		else
		{
			// Replies that do not trigger another page go to the base arrangement with their id,
			// success flag and error.
			ArrangeDataTableFromEntityPageQuery(args.UniqueId, args.Success, args.Error, dataTable);
		}
	}

	private void ExecuteQueryNextPage()
	{
		// Paging continues only for full exports with a CardholderPageQuery whose Page is not -1.
		// Each new page gets a fresh cookie, so replies to earlier pages are no longer matched.
		if (base.IsExportFullReport && base.ReportQuery is Lantedor.Sentinel.Common.DataSet.EntityQuery.CardholderPageQuery cardholderPageQuery && cardholderPageQuery.Page != -1)
		{
			cardholderPageQuery.Page++;
			OnQuerying();
			base.Cookie = base.Proxy.EntityManager.BeginEntityQuery(cardholderPageQuery);
		}
	}
}
