/*
 * Builds the access rule report by loading each selected rule's schedule, cardholders or
 * cardholder groups, and access points, then flattening them into one sorted table of rows.
 * Execute drives the work: it prefetches the rules and their related entities in batches, and only
 * then walks each rule, turning every readable member into a RuleMemberInfo. The collected rows
 * are sorted, cut to the result limit, copied into a DataTable whose columns must match the field
 * name constants, and merged into the report result. BuildField, CreateField and
 * InsertDefaultFields describe the same column names to the reporting framework.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Windows.Data.Fields;
using SmallImage = Lantedor.Sentinel.Common.Enumerations.Images.SmallImage;
using LargeImage = Lantedor.AccessControl.Resources.Images.LargeImage;

namespace Lantedor.Synergis.Reporting.AccessControl
{
	/// <summary>
	/// Report the rules, part of a member to cardholders or access points and the corresponding schedules.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This report returns a listing of the access rules and their properties.
	/// </para>
	///	
	/// </remarks>
	[Report("{5D625747-53AC-4f53-8306-910D26955680}", 3534, "{340CEF30-B673-48de-A568-5C5E7FD6770B}", SmallImage.RuleAdd, LargeImage.ACReportsCategory, 2860, 7070, TechnologyType.AccessControl)]
	[PrivilegeSecurity("e9c20842-0c57-4ee5-956c-fae167c6442e")]
	[FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
	[ReportConfiguration(typeof(AccessRuleReportConfiguration))]
	[DrillDown(EntityType.AccessRule)]
	[ExportFullReport(false)]
	[ReportPageLayout(PageLayout.Landscape)]
	[TaskConfiguration(ApplicationType.Config, ApplicationType.Workspace)]
	public sealed class AccessRuleReport : AccessControlReport
	{
		#region Class
		/// <summary>
		/// One flattened report row linking a rule to a single member. Columns that do not apply to
		/// a row are left as Guid.Empty or an empty string rather than null, so every row has a
		/// value for every column.
		/// </summary>
		private class RuleMemberInfo : IComparable<RuleMemberInfo>
		{
			#region Properties
			public string AccessPointName { get; private set; }
			public Guid AccessRuleGuid { get; private set; }
			public string AccessRuleName { get; private set; }
			/// <summary>
			/// Local datastore entity identifier.
			/// </summary>
			public Guid MemberGuid { get; private set; }
			/// <summary>
			/// One line description.
			/// </summary>
			public string MemberName { get; private set; }
			public EntityType MemberType { get; private set; }
			public string MemberTypeName
			{
				// Resolved on every read from the member type's entity definition resource, so the
				// text follows the current language instead of being stored in the row.
				get { return TLanguage.GetString(GlobalTypes.GetEntityDefinition(this.MemberType).NameResourceID); }
			}
			public string RulePolarity { get; private set; }
			/// <summary>
			/// References association
			/// </summary>
			public object AccessPointGroupGuid { get; private set; }
			/// <summary>
			/// References association
			/// </summary>
			public object CardholderGuid { get; private set; }
			/// <summary>
			/// References association
			/// </summary>
			public object CardholderGroupGuid { get; private set; }
			/// <summary>
			/// References association
			/// </summary>
			public Guid ScheduleGuid { get; private set; }
			public AccessStatus CardholderStatus { get; private set; }
			#endregion Properties

			/// <summary>
			/// Constructor
			/// </summary>
			public RuleMemberInfo(Guid accessRuleGuid, string accessRuleName, string rulePolarity, Guid guidMember, EntityType oMemberType, string strMemberName, string strAccessPointName, Guid accessPointGroupGuid, Guid cardholderGuid, Guid cardholderGroupGuid, Guid scheduleGuid, AccessStatus cardholderStatus)
			{
				this.AccessRuleName = accessRuleName;
				this.AccessRuleGuid = accessRuleGuid;
				this.RulePolarity = rulePolarity;
				this.MemberGuid = guidMember;
				this.MemberType = oMemberType;
				this.MemberName = strMemberName;
				this.AccessPointName = strAccessPointName;
				// The Guid arguments are boxed into these object-typed properties. A row that is
				// not about an access point group, cardholder or cardholder group carries a boxed
				// Guid.Empty here, never null.
				this.AccessPointGroupGuid = accessPointGroupGuid;
				this.CardholderGuid = cardholderGuid;
				this.CardholderGroupGuid = cardholderGroupGuid;
				this.ScheduleGuid = scheduleGuid;
				this.CardholderStatus = cardholderStatus;
			}

			/// <summary>
			/// Sorts the results
			/// </summary>
			public int CompareTo(RuleMemberInfo other)
			{
				// Orders rows by rule name, then member type, then member name, then access point
				// name. For example, rules named "Garage" and "Lobby" put Garage first; within one
				// rule, two members of the same type named "Ann" and "Bob" put Ann first, and only
				// identical names fall through to the access point name.
				if (this.AccessRuleName == other.AccessRuleName)
				{
					if (this.MemberType == other.MemberType)
					{
						if (this.MemberName == other.MemberName)
						{
							// Schedule and cardholder rows carry an empty access point name, so
							// two such rows with equal rule, type and name compare as equal.
							return this.AccessPointName.CompareTo(other.AccessPointName);
						}
						else
						{
							return this.MemberName.CompareTo(other.MemberName);
						}
					}
					else
					{
						return this.MemberType.CompareTo(other.MemberType);
					}
				}
				else
				{
					return this.AccessRuleName.CompareTo(other.AccessRuleName);
				}
			}
		}
		#endregion

		#region Fields
		/// <summary>
		/// These names are shared by BuildField, the DataTable columns built in Execute and
		/// InsertDefaultFields, so renaming one without the others breaks the match between fields
		/// and columns.
		/// </summary>
		public const string MemberGuidField = "MemberGuid";
		public const string MemberNameField = "MemberName";
		public const string MemberTypeField = "MemberType";
		public const string MemberTypeNameField = "MemberTypeName";
		public const string RulePolarityField = "RulePolarity";
		public const string AccessStatusField = "CardholderAccessStatus";
		#endregion Fields

		#region Method
		/// <summary>
		/// Build field.
		/// </summary>
		public static IField BuildField(IWorkspace workspace, String fieldName)
		{
			// Maps the report's own column names to field definitions, each with a resource id
			// used as its display label. Any other name is handed to ProxyReport.BuildField.
			switch (fieldName)
			{
				case "RuleName":
					return new Field(fieldName, typeof(string), true, 2365);

				case RulePolarityField:
					return new Field(fieldName, typeof(string), true, 3533);

				case MemberGuidField:
					// The member guid field is built with false where the other fields here use
					// true, so it is registered but not shown like the rest.
					return new Field(fieldName, typeof(Guid), false);

				case MemberNameField:
					return new Field(fieldName, typeof(string), true, 2307, "RuleMemberNameDataTemplate");

				case MemberTypeNameField:
					return new Field(fieldName, typeof(string), true, 2308);

				case "AccessPointName":
					return new Field("AccessPointName", typeof(string), true, 93);

				case AccessStatusField:
					return new Field(AccessStatusField, typeof(string), true, 2346);
			}
			return ProxyReport.BuildField(workspace, fieldName);
		}

		/// <summary>
		/// Returns all relevant field that can be queried.
		/// </summary>
		public override IField CreateField(string fieldName)
		{
			// When neither this report nor ProxyReport knows the name, the base report class gets
			// a chance to create the field.
			return BuildField(this.Workspace, fieldName) ?? base.CreateField(fieldName);
		}

		/// <summary>
		/// The report execution entry point.
		/// </summary>
		public override void Execute()
		{
			// The base work runs first; the rows are built only after it returns.
			base.Execute();

			// The filter is expected to be the RuleMembersReportFilter created by
			// CreateReportFilter.
			RuleMembersReportFilter filter = this.Filter as RuleMembersReportFilter;
			List<RuleMemberInfo> loadedData = new List<RuleMemberInfo>();

			// With no rules selected, the report completes at once with no data and no rows event.
			if (filter.Rules.IncludedEntities.Count <= 0)
			{
				this.OnCompleted();
				return;
			}

			// Prefetch entities
			if (filter.ExpandCardholders != null)
			{
				// Prefetching happens once for all rules before the per-rule loop, so the
				// GetSecureEntity calls below read entities already fetched in bulk instead of
				// loading them one at a time. A null ExpandCardholders is treated as false.
				this.PrefetchEntities(filter.Rules.IncludedEntities, filter.ExpandCardholders.Value);
			}
			else
			{
				this.PrefetchEntities(filter.Rules.IncludedEntities, false);
			}
			this.PrefetchAccessPointsAndAccessPointGroups(filter.Rules.IncludedEntities);

			foreach (Guid ruleGuid in filter.Rules.IncludedEntities)
			{
				IBOAccessPointRule rule = this.GetSecureEntity<IBOAccessPointRule>(ruleGuid);

				if (rule != null)
				{
					// Chooses one of two localized strings depending on whether the rule is
					// positive; every row of this rule shares the same text.
					string accessPolarity = rule.Positive ? TLanguage.GetString(3536) : TLanguage.GetString(3537);
					IBOSchedule schedule = this.GetSecureEntity<IBOSchedule>(rule.Schedule);

					// if the schedule is not associated, then we will skip this row of the datatable since the rule has no effect.
					if (schedule != null)
					{
						// A schedule row uses the schedule's own guid both as the member guid and
						// as the schedule guid. A rule whose schedule cannot be read gets no
						// schedule row, but its other members are still listed.
						loadedData.Add(new RuleMemberInfo(rule.EntityGuid, rule.Name, accessPolarity, schedule.EntityGuid, schedule.Type, schedule.Name, "", Guid.Empty, Guid.Empty, Guid.Empty, schedule.EntityGuid, default(AccessStatus)));

					}

					// With expansion on, AllCardholders is walked instead of Cardholders. Here the
					// only group handled is the one whose guid equals Guids.AllCardholders; every
					// other guid is read as a single cardholder.
					if (filter.ExpandCardholders != null && filter.ExpandCardholders.Value)
					{
						foreach (Guid guidMember in rule.AllCardholders)
						{
							if (guidMember == Guids.AllCardholders)
							{
								IBOCardholderGroup cardholderGroup = this.GetSecureEntity<IBOCardholderGroup>(guidMember);
								if (cardholderGroup != null)
								{
									loadedData.Add(new RuleMemberInfo(rule.EntityGuid, rule.Name, accessPolarity, cardholderGroup.EntityGuid, cardholderGroup.Type, cardholderGroup.Name, "", Guid.Empty, Guid.Empty, cardholderGroup.EntityGuid, Guid.Empty, default(AccessStatus)));
								}
							}
							else
							{
								IBOCardholder cardholder = this.GetSecureEntity<IBOCardholder>(guidMember);

								if (cardholder != null)
								{
									if (filter.State != null)
									{
										// One row is added for each entry in the status filter
										// that equals the cardholder's status. An empty filter
										// list adds nothing for this cardholder, and a status
										// listed twice adds the same row twice.
										foreach (AccessStatus status in filter.State.Value)
										{
											if (cardholder.AccessStatus == status)
											{
												loadedData.Add(new RuleMemberInfo(rule.EntityGuid, rule.Name, accessPolarity, cardholder.EntityGuid, cardholder.Type, cardholder.Name, "", Guid.Empty, cardholder.EntityGuid, Guid.Empty, Guid.Empty, cardholder.AccessStatus));
											}
										}
									}
									else
									{
										loadedData.Add(new RuleMemberInfo(rule.EntityGuid, rule.Name, accessPolarity, cardholder.EntityGuid, cardholder.Type, cardholder.Name, "", Guid.Empty, cardholder.EntityGuid, Guid.Empty, Guid.Empty, cardholder.AccessStatus));
									}
								}
							}
						}
					}
					else
					{
						// Without expansion, each direct member is first read as a cardholder; if
						// that fails, it is read as a cardholder group, which gets a row with no
						// status filtering.
						foreach (Guid guidMember in rule.Cardholders)
						{
							IBOCardholder cardholder = this.GetSecureEntity<IBOCardholder>(guidMember);

							if (cardholder != null)
							{
								if (filter.State != null)
								{
									foreach (AccessStatus status in filter.State.Value)
									{
										if (cardholder.AccessStatus == status)
										{
											loadedData.Add(new RuleMemberInfo(rule.EntityGuid, rule.Name, accessPolarity, cardholder.EntityGuid, cardholder.Type, cardholder.Name, "", Guid.Empty, cardholder.EntityGuid, Guid.Empty, Guid.Empty, cardholder.AccessStatus));
										}
									}
								}
								else
								{
									loadedData.Add(new RuleMemberInfo(rule.EntityGuid, rule.Name, accessPolarity, cardholder.EntityGuid, cardholder.Type, cardholder.Name, "", Guid.Empty, cardholder.EntityGuid, Guid.Empty, Guid.Empty, cardholder.AccessStatus));
								}
							}
							else
							{
								IBOCardholderGroup cardholderGroup = this.GetSecureEntity<IBOCardholderGroup>(guidMember);
								if (cardholderGroup != null)
								{
									loadedData.Add(new RuleMemberInfo(rule.EntityGuid, rule.Name, accessPolarity, cardholderGroup.EntityGuid, cardholderGroup.Type, cardholderGroup.Name, "", Guid.Empty, Guid.Empty, cardholderGroup.EntityGuid, Guid.Empty, default(AccessStatus)));
								}
							}
						}
					}

					// Used as a set for this rule only, so an access point reached both directly
					// and as a door's child is listed once per rule, while other rules can still
					// list it again.
					Dictionary<Guid, byte> loadedAccessPointGuid = new Dictionary<Guid, byte>();
					foreach (Guid guidMember in rule.AccessPoint)
					{
						IBOAccessPoint accesspoint = this.GetSecureEntity<IBOAccessPoint>(guidMember);

						if (accesspoint != null)
						{
							if (!loadedAccessPointGuid.ContainsKey(guidMember))
							{
								loadedAccessPointGuid.Add(guidMember, 0);
								// An access point whose parent group cannot be read adds no row,
								// but it stays marked as seen.
								IBOAccessPointGroup apg = this.GetSecureEntity<IBOAccessPointGroup>(accesspoint.GetParentAPG());

								if (apg != null)
								{
									// Access point rows take their type and name from the parent
									// access point group, keep the access point's guid as the
									// member guid, and put the access point description from
									// EventHelper in the access point name column.
									loadedData.Add(new RuleMemberInfo(rule.EntityGuid, rule.Name, accessPolarity, accesspoint.EntityGuid, apg.Type, apg.Name, EventHelper.GetAccessPointInfo(this.Proxy, guidMember), apg.EntityGuid, Guid.Empty, Guid.Empty, Guid.Empty, default(AccessStatus)));
									// When perimeter entities are requested, a door with a side
									// set also adds its reader and door sensor children. Each
									// child gets its own row under its own parent group.
									if (filter.IncludePerimeterEntities != null && filter.IncludePerimeterEntities.Value && accesspoint.AccessPointType == AccessPointType.Door && accesspoint.AccessPointSide != AccessPointSide.None)
									{
										foreach (Guid apGuidTwiceInDb in accesspoint.Children)
										{
											IBOAccessPoint ap = this.GetSecureEntity<IBOAccessPoint>(apGuidTwiceInDb);
											if (ap != null && (ap.AccessPointType == AccessPointType.DoorSensor || ap.AccessPointType == AccessPointType.Reader))
											{
												if (!loadedAccessPointGuid.ContainsKey(apGuidTwiceInDb))
												{
													loadedAccessPointGuid.Add(apGuidTwiceInDb, 0);
													IBOAccessPointGroup parentApg = this.GetSecureEntity<IBOAccessPointGroup>(ap.GetParentAPG());

													if (parentApg != null)
													{
														loadedData.Add(new RuleMemberInfo(rule.EntityGuid, rule.Name, accessPolarity, ap.EntityGuid, parentApg.Type, parentApg.Name, EventHelper.GetAccessPointInfo(this.Proxy, apGuidTwiceInDb), parentApg.EntityGuid, Guid.Empty, Guid.Empty, Guid.Empty, default(AccessStatus)));
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// Sorting comes before truncation, so the rows kept are the first ones in
			// RuleMemberInfo order.
			loadedData.Sort();

			if (loadedData.Count > this.MaximumResultCount)
			{
				// For example, with 1200 rows and a limit of 1000, rows 0 to 999 are kept, and a
				// warning about the entity limit is raised while the report continues.
				loadedData = loadedData.GetRange(0, this.MaximumResultCount);

				this.ThrowError(new ReportQueryError(Severity.WARNING, ReportError.EntityLimitReached, string.Empty, null));
			}

			using (DataTable resultTable = new DataTable())
			{
				resultTable.Columns.Add("RuleName", typeof(string));
				resultTable.Columns.Add("RuleGuid", typeof(Guid));
				resultTable.Columns.Add(RulePolarityField, typeof(string));
				resultTable.Columns.Add(MemberGuidField, typeof(Guid));
				resultTable.Columns.Add(MemberNameField, typeof(string));
				resultTable.Columns.Add("AccessPointName", typeof(string));
				resultTable.Columns.Add(MemberTypeField, typeof(int));
				resultTable.Columns.Add(MemberTypeNameField, typeof(string));
				resultTable.Columns.Add("AccessPointGroupGuid", typeof(Guid));
				resultTable.Columns.Add("CardholderGuid", typeof(Guid));
				resultTable.Columns.Add("CardholderGroupGuid", typeof(Guid));
				resultTable.Columns.Add("ScheduleGuid", typeof(Guid));
				resultTable.Columns.Add(AccessStatusField, typeof(string));


				foreach (RuleMemberInfo info in loadedData)
				{
					// The values are passed by position and must stay in the same order as the
					// columns added above.
					resultTable.Rows.Add(info.AccessRuleName, info.AccessRuleGuid, info.RulePolarity, info.MemberGuid, info.MemberName, info.AccessPointName,
						info.MemberType, info.MemberTypeName, info.AccessPointGroupGuid, info.CardholderGuid, info.CardholderGroupGuid, info.ScheduleGuid, info.CardholderStatus);
				}
				// The table is merged into the report result before it is disposed at the end of
				// the using block.
				this.Result.MergeResult(resultTable);

			}

			// Listeners are told that data arrived before the report is marked complete.
			this.OnDataReceived(new DataReceivedEventArgs());
			this.OnCompleted();
		}

		/// <summary>
		/// Collects every readable access point of the given rules together with its parent access
		/// point group, and prefetches their names in one call. A guid can be collected more than
		/// once when rules share access points.
		/// </summary>
		private void PrefetchAccessPointsAndAccessPointGroups(IEnumerable<Guid> apRules)
		{
			List<Guid> guidList = new List<Guid>();

			foreach (Guid accessGuid in apRules)
			{
				IBOAccessPointRule access = this.GetSecureEntity<IBOAccessPointRule>(accessGuid);
				if (access != null)
				{
					foreach (var keyValue in access.AccessPoint)
					{
						IBOAccessPoint accesspoint = this.GetSecureEntity<IBOAccessPoint>(keyValue);
						if(accesspoint != null)
						{
							guidList.Add(keyValue);
							// The parent group is looked up through the access point itself, so
							// the access point has to be readable before its group can be added.
							IBOAccessPointGroup apg = this.GetSecureEntity<IBOAccessPointGroup>(accesspoint.GetParentAPG());

							if(apg != null)
							{
								guidList.Add(apg.EntityGuid);
							}
						}
					}
				}
			}

			PrefetchHelper.PrefetchEntitiesStandard(this.Proxy, guidList, pref: ValidFlags.Name | ValidFlags.Real);
		}

		/// <inheritdoc />
		public override IField GetField(string fieldName)
		{
			// A field that is not currently in the report returns null instead of being looked up
			// in the base class.
			IField field = null;
			if (this.ContainsField(fieldName))
			{
				field = base.GetField(fieldName);
			}

			return field;
		}

		/// <summary>
		/// Creates a filter for this report.
		/// </summary>
		/// <returns>The report filter.</returns>
		protected override ReportFilterBase CreateReportFilter()
		{
			return new RuleMembersReportFilter();
		}

		/// <summary>
		/// Creates a query for this report.
		/// </summary>
		/// <returns>The report query.</returns>
		protected override IQuery CreateReportQuery()
		{
			// No query object is provided; Execute builds the rows itself from the prefetched
			// entities.
			return null;
		}

		/// <summary>
		/// Creates a result for this report.
		/// </summary>
		/// <returns>The report result.</returns>
		protected override ReportResultBase CreateReportResult()
		{
			return new RuleMembersReportResult();
		}

		/// <summary>
		/// Inserts default fields/columns in this report.
		/// </summary>
		protected override void InsertDefaultFields()
		{
			this.InsertField("RuleName", true);
			// The rule guid column is inserted with false, unlike the visible name columns.
			this.InsertField("RuleGuid", false);
			this.InsertField(MemberNameField, true);
			this.InsertField("AccessPointName", true);
			this.InsertField(MemberTypeNameField, true);
			this.InsertField("AccessPointGroupGuid");
			this.InsertField("CardholderGuid");
			this.InsertField(AccessStatusField, true);

			// Custom fields are added for each entity type whose rows or members this report can
			// show.
			this.AddCorrespondingCustomFields(EntityType.Area);
			this.AddCorrespondingCustomFields(EntityType.Door);
			this.AddCorrespondingCustomFields(EntityType.PhysicalAccessControl);
			this.AddCorrespondingCustomFields(EntityType.Cardholder);
			this.AddCorrespondingCustomFields(EntityType.Elevator);
			this.AddCorrespondingCustomFields(EntityType.CardholderGroup);
			this.AddCorrespondingCustomFields(EntityType.Schedule);

			// default sort order
			base.Result.SortDescriptions.Add(new SortDescription("RuleName", ListSortDirection.Ascending));
		}

		/// <summary>
		/// Prefetch all included Rule with prefetch level
		/// </summary>
		/// <param name="includedEntities">List of rules</param>
		/// <param name="expandCardholderGroups">Expand the cardholder groups</param>
		private void PrefetchEntities(List<Guid> includedEntities, bool expandCardholderGroups)
		{
			// First pass: loads the rules with their names, children and members, so that the
			// schedule, cardholder and access point lists read below are filled in.
			PrefetchHelper.PrefetchEntitiesStandard(this.Proxy, includedEntities, EntityType.AccessRule, ValidFlags.Name | ValidFlags.Children | ValidFlags.Members | ValidFlags.Real, SortingOption.None);

			// Second pass: one batched query gathers every rule's schedule, cardholders or groups,
			// and access points, and is run once after the loop.
			EntityGuidQuery query = new EntityGuidQuery();
			foreach (Guid ruleGuid in includedEntities)
			{
				IBOAccessPointRule rule = this.Proxy.EntityManager.GetEntity<IBOAccessPointRule>(ruleGuid);
				if (rule != null)
				{
					query.AddQuery(rule.Schedule, EntityType.Schedule, ValidFlags.Name | ValidFlags.Real);

					if (expandCardholderGroups)
					{
						// We need to select prefetch level for expand cardholder group first.
						// We are not sure about the real type (CHG, CH).
						foreach (Guid guidMember in rule.AllCardholders)
						{
							// This lookup does not ask for the entity to be fetched. When it finds
							// nothing, the member's real type is unknown, so it is queried both as
							// a cardholder and as a cardholder group, and only the matching one
							// can return.
							IBOEntity entity = this.Proxy.EntityManager.GetEntity<IBOEntity>(guidMember, false);
							if (entity == null)
							{
								query.AddQuery(guidMember, EntityType.Cardholder, ValidFlags.Name | ValidFlags.Description | ValidFlags.Real);
								query.AddQuery(guidMember, EntityType.CardholderGroup, ValidFlags.Name | ValidFlags.Description | ValidFlags.Real | ValidFlags.Children);
							}
							else if (entity.Type == EntityType.Cardholder)
							{
								query.AddQuery(guidMember, EntityType.Cardholder, ValidFlags.Name | ValidFlags.Description | ValidFlags.Real);
							}
							else if (entity.Type == EntityType.CardholderGroup)
							{
								query.AddQuery(guidMember, EntityType.CardholderGroup, ValidFlags.Name | ValidFlags.Description | ValidFlags.Real | ValidFlags.Children);
							}
						}
					}
					else
					{
						foreach (Guid guidMember in rule.Cardholders)
						{
							IBOEntity entity = this.Proxy.EntityManager.GetEntity<IBOEntity>(guidMember, false);
							if (entity == null)
							{
								query.AddQuery(guidMember, EntityType.Cardholder, ValidFlags.Name | ValidFlags.Description | ValidFlags.Real);
								query.AddQuery(guidMember, EntityType.CardholderGroup, ValidFlags.Name | ValidFlags.Description | ValidFlags.Real | ValidFlags.Children);
							}
							else if (entity.Type == EntityType.Cardholder)
							{
								query.AddQuery(guidMember, EntityType.Cardholder, ValidFlags.Name | ValidFlags.Description | ValidFlags.Real);
							}
							else if (entity.Type == EntityType.CardholderGroup)
							{
								query.AddQuery(guidMember, EntityType.CardholderGroup, ValidFlags.Name | ValidFlags.Description | ValidFlags.Real | ValidFlags.Children);
							}
						}
					}

					foreach (Guid guidMember in rule.AccessPoint)
					{
						// Parent information is requested here because Execute and the next pass
						// go from each access point to its parent group and its area.
						query.AddQuery(guidMember, EntityType.AccessPoint, ValidFlags.Name | ValidFlags.Description | ValidFlags.Real | ValidFlags.Parent);
					}
				}
			}
			this.Proxy.EntityManager.ExecuteEntityQuery(query);

			// Third pass: runs after the batched query, because the access points' area guids are
			// only known once the access points are loaded.
			List<Guid> area = new List<Guid>();
			foreach (Guid ruleGuid in includedEntities)
			{
				IBOAccessPointRule rule = this.Proxy.EntityManager.GetEntity<IBOAccessPointRule>(ruleGuid);
				if (rule != null)
				{
					foreach (Guid guidMember in rule.AccessPoint)
					{
						IBOAccessPoint accesspoint = this.Proxy.EntityManager.GetEntity<IBOAccessPoint>(guidMember);
						if (accesspoint != null)
						{
							area.Add(accesspoint.Area);
						}
					}
				}
			}

			// Only the areas are fetched here.
			PrefetchHelper.PrefetchEntitiesStandard(this.Proxy, area, EntityType.Area, ValidFlags.Real, SortingOption.None);
		}
		#endregion Method
	}
}
