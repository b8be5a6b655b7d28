/*
 * Builds a report that lists, for each cardholder covered by a set of access rules, the
 * cardholder's group membership and the granted and denied rules. Rule GUIDs queued in
 * m_rulesToQuery are loaded one at a time through asynchronous entity queries. The completion
 * handler matches each completion to Cookie and then starts the next query. Once the queue is
 * empty, Execute2 prefetches related entities in batches and keeps only rules whose schedule
 * covers the filter timestamp. It then groups the rules per cardholder and drops cardholders
 * without an active credential or with too little permission for the filtered access point.
 * Finally it merges a DataTable into the result and completes the report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Reporting.AccessControl;

/// <summary>
/// Binds AccessReportConfiguration and the report's identifiers, images and technology type, turns
/// off full export, offers the report in the Administrator and Monitoring applications, and gates
/// it behind one feature ID and one privilege ID.
/// </summary>
[ReportConfiguration(typeof(AccessReportConfiguration))]
[ReportAttribute("{AF972B3D-2C56-4e34-A90E-28A69B769874}", 3556, "{340CEF30-B673-48de-A568-5C5E7FD6770B}", Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.AccessTroubleshooter, Lantedor.Sentinel.Common.Enumerations.Images.LargeImage.AccessTroubleshooter, 2880, 7067, TechnologyType.AccessControl)]
[ExportFullReport(false)]
[TaskConfiguration(new ApplicationType[]
{
    ApplicationType.Administrator,
    ApplicationType.Monitoring
})]
[FeatureAvailability(new string[]
{
    "3b68e4de-4e4e-406f-9212-41f340717a6a"
})]
[PrivilegeSecurity(new string[]
{
    "ca874005-80bd-431d-a876-6ecc1347787c"
})]
public class AccessReport : ProxyReport
{
    public AccessReport()
    {
    }

    // No report query is built, because the rows come from entity queries and Execute2 instead;
    // this matches AccessReportConfiguration reporting IsReportQueryBased as false.
    protected override IQuery CreateReportQuery()
    {
        return null;
    }

    // Returns a cached field when one exists; otherwise builds a string field for the three
    // report-specific columns or defers to the base, and caches the outcome.
    public override IField GetField(string fieldName)
    {
        IField field;
        if (base.ContainsField(fieldName))
        {
            field = base.GetField(fieldName);
        }
        else
        {
            string text = fieldName;
            // MemberOf, GrantedRules and DeniedRules each get a string field tied to their own
            // resource number, and these names must match the DataTable columns built in Execute2.
            if (text != "MemberOf")
            {
                if (text != "GrantedRules")
                {
                    if (text != "DeniedRules")
                    {
                        field = base.GetField(fieldName);
                    }
                    else
                    {
                        field = new global::Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), true, 3514);
                    }
                }
                else
                {
                    field = new global::Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), true, 3513);
                }
            }
            else
            {
                field = new global::Lantedor.Synergis.Windows.Data.Fields.Field(fieldName, typeof(string), true, 3512);
            }
            // Inserting the new field makes ContainsField true for later calls, so each custom
            // field is built only once per report.
            if (field != null)
            {
                base.InsertField(field);
            }
        }
        return field;
    }

    // The handler receives completions for every query on this EntityManager, which is why
    // OnProxyEntityQueryCompleted filters them by cookie.
    protected override void SubscribeProxy()
    {
        if (base.Proxy != null)
        {
            base.Proxy.EntityManager.EntityQueryCompleted += OnProxyEntityQueryCompleted;
        }
    }

    // Detaches the same handler SubscribeProxy attached; a null proxy makes both calls do nothing.
    protected override void UnsubscribeProxy()
    {
        if (base.Proxy != null)
        {
            base.Proxy.EntityManager.EntityQueryCompleted -= OnProxyEntityQueryCompleted;
        }
    }

    private void PrefetchExecute(IEnumerable<Guid> accessPointGroupList)
    {
        // Prefetch access point group and retrieve the its children
        EntityGuidQuery entityGuidQuery = new EntityGuidQuery();
        foreach (Guid groupGuid in accessPointGroupList)
        {
            IBOAccessPointGroup group = GetSecureEntity<IBOAccessPointGroup>(groupGuid);
            if (group != null)
            {
                entityGuidQuery.AddQuery(group.EntityGuid, group.Type, ValidFlags.Children);
            }
        }

        base.Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);

        // Loop on the retrieved access point group children and prefetch related access points, access point groups, and areas
        entityGuidQuery = new EntityGuidQuery();
        foreach (Guid groupGuid in accessPointGroupList)
        {
            IBOAccessPointGroup group = GetSecureEntity<IBOAccessPointGroup>(groupGuid);
            if (group == null)
            {
                continue;
            }

            foreach (Guid child in group.Children)
            {
                IBOEntity childEntity = GetSecureEntity<IBOEntity>(child);
                if (childEntity != null)
                {
                    if (group.Type == EntityType.AccessPointGroup)
                    {
                        entityGuidQuery.AddQuery(childEntity.EntityGuid, childEntity.Type, ValidFlags.None | ValidFlags.Settings | ValidFlags.Children | ValidFlags.Manager | ValidFlags.Parents);
                    }
                    else
                    {
                        entityGuidQuery.AddQuery(childEntity.EntityGuid, childEntity.Type, ValidFlags.None | ValidFlags.Manager | ValidFlags.Parents);
                    }
                }
            }
        }

        base.Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);

        // Loop on the areas to prefetch their perimeter access points
        entityGuidQuery = new EntityGuidQuery();
        foreach (Guid guid in accessPointGroupList)
        {
            IBOArea ibo = GetSecureEntity<IBOArea>(guid);

            if (ibo == null)
            {
                continue;
            }

            foreach (Guid accessPointGuid in ((TBOArea)ibo).PerimeterAccessPoints)
            {
                IBOAccessPoint accessPoint = GetSecureEntity<IBOAccessPoint>(accessPointGuid);
                if (accessPoint != null)
                {
                    entityGuidQuery.AddQuery(accessPoint.EntityGuid, accessPoint.Type, ValidFlags.None | ValidFlags.Manager | ValidFlags.Parents);
                }
            }
        }

        base.Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);
    }

    // Loads in batches, stage by stage, the entities Execute2 reads. Each stage builds its query
    // from entities loaded by the stage before, so the order of the stages matters.
    private void PrefetchExecute2(IEnumerable<Guid> rules)
    {
        EntityGuidQuery entityGuidQuery = new EntityGuidQuery();

        // Prefetch all rules
        foreach (Guid ruleGuid in rules)
        {
            IBOAccessPointRule rule = GetSecureEntity<IBOAccessPointRule>(ruleGuid);
            if (rule != null)
            {
                // The first stage loads each visible rule with its settings, children,
                // relationship and agent configuration, which the later stages need to read
                // Schedule, AccessPoint and the cardholders.
                entityGuidQuery.AddQuery(rule.EntityGuid, rule.Type, ValidFlags.Settings | ValidFlags.Children | ValidFlags.RelationshipInformation | ValidFlags.AgentConfiguration);
            }
        }

        base.Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);

        // Prefetch all schedules and access points
        List<Guid> cardholderList = new List<Guid>();
        // The second stage queues each rule's schedule and first access point, and collects the
        // rule's cardholders for the stages that follow.
        entityGuidQuery = new EntityGuidQuery();
        foreach (Guid ruleGuid in rules)
        {
            IBOAccessPointRule ibo = GetSecureEntity<IBOAccessPointRule>(ruleGuid);
            if (ibo == null)
            {
                continue;
            }

            IBOSchedule schedule = GetSecureEntity<IBOSchedule>(ibo.Schedule);
            if (schedule != null)
            {
                entityGuidQuery.AddQuery(schedule.EntityGuid, EntityType.Schedule, ValidFlags.AgentConfiguration);
            }

            List<Guid> accessPoint = ibo.AccessPoint;
            // Only the first access point of a rule is queued, and only if the entity manager
            // already returns it.
            if (accessPoint.Count > 0 && base.Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPoint[0]) != null)
            {
                entityGuidQuery.AddQuery(accessPoint[0], EntityType.AccessPoint, ValidFlags.AgentConfiguration);
            }

            // The same cardholder can come from several rules; the duplicates are removed by
            // Distinct further down.
            cardholderList.AddRange(ibo.GetAllCardholder(true));
        }

        base.Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);

        // Optimized prefetch of cardholder groups
        var cardholderTypeQuery = new global::Lantedor.Sentinel.Common.DataSet.EntityQuery.EntityTypeQuery();
        cardholderTypeQuery.QueryTypeData.Add(new global::Lantedor.Sentinel.Common.DataSet.EntityQuery.EntityTypeQueryData(EntityType.CardholderGroup));

        var cardHolderGuids = base.Proxy.EntityManager.ExecuteEntityQuery(cardholderTypeQuery);

        if (cardHolderGuids.Successful)
        {
            PrefetchHelper.PrefetchEntitiesStandard(base.Proxy, cardHolderGuids.Results, EntityType.CardholderGroup, ValidFlags.None | ValidFlags.Manager | ValidFlags.Children | ValidFlags.Settings | ValidFlags.AgentConfiguration, SortingOption.SortByEntityName);
        }

        // Prefetch cardholders extra (credentials)

        entityGuidQuery = new EntityGuidQuery();

        // Cardholders are loaded with base, manager, access right, group, settings, agent status
        // and custom field data so that validation and membership lookups can read them.
        var prefetchCardholderSetting = ValidFlags.None | ValidFlags.Base | ValidFlags.Manager | ValidFlags.AccessRight | ValidFlags.Groups |
                                        ValidFlags.Settings | ValidFlags.AgentStatus | ValidFlags.CustomFields;

        // Only cardholders the entity manager can resolve are queued, so GUIDs that resolve to
        // nothing are dropped here.
        foreach (var item in cardholderList.Distinct())
        {
            var ibo = base.Proxy.EntityManager.GetEntity<global::Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCardholder>(item);
            if (ibo == null)
                continue;

            entityGuidQuery.AddQuery(ibo.EntityGuid, ibo.Type, prefetchCardholderSetting);
        }

        var prefetchedCardHolders = base.Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);

        List<Guid> credentials = new List<Guid>();

        entityGuidQuery = new EntityGuidQuery();

        // When the cardholder query returns nothing, the credential stage is skipped and no empty
        // query is sent.
        if (prefetchedCardHolders.Results.Count > 0)
        {
            foreach (var cardholderGuid in prefetchedCardHolders.Results)
            {
                var ibo = base.Proxy.EntityManager.GetEntity<global::Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCardholder>(cardholderGuid);
                if (ibo != null)
                    credentials.AddRange(ibo.Credentials);
            }

            // A credential shared by several cardholders is queued once, with settings and agent
            // status so ValidateCardholder can read its AccessStatus.
            foreach (var item in credentials.Distinct())
            {
                entityGuidQuery.AddQuery(item, EntityType.Credential, ValidFlags.Settings | ValidFlags.AgentStatus);
            }

            base.Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);
        }
    }

    // Starts the entity query for the next queued rule and returns false, or returns true when the
    // queue is empty so the caller can build the report. For example, with two rules queued, the
    // first call and the next completion each start one query and return false, and the completion
    // after that returns true.
    private bool QueryNextRule()
    {
        if (m_rulesToQuery.Count == 0)
        {
            return true;
        }

        var query = global::Lantedor.Sentinel.Common.DataSet.QueryBuilder.Build(EntityQueryType.SynergisBusinessObjectId) as global::Lantedor.Sentinel.Common.DataSet.EntityQuery.EntityGuidQuery;
        if (query != null)
        {
            query.AddQuery(m_rulesToQuery[0], EntityType.AccessPointRule, ValidFlags.Base);
        }

        // The queue is consumed from the front, and the head is removed before the query starts,
        // so each completion moves on to a new rule.
        m_rulesToQuery.RemoveAt(0);
        // The returned cookie is what OnProxyEntityQueryCompleted checks, so only this query's
        // completion moves the chain forward.
        Cookie = base.Proxy.EntityManager.BeginEntityQuery(query);

        return false;
    }

    // Builds and publishes the report rows from m_rules: it prefetches, aggregates the rules per
    // cardholder, filters the cardholders, and then merges the table and signals completion.
    private void Execute2()
    {
        // The prefetch has to run first so the per-rule and per-cardholder lookups below read
        // entities that were loaded in batches.
        PrefetchExecute2(m_rules);

        Dictionary<Guid, CardholderResultInfo> dictionary = new Dictionary<Guid, CardholderResultInfo>();
        foreach (Guid rule in m_rules)
        {
            IBOAccessPointRule ibo = GetSecureEntity<IBOAccessPointRule>(rule);
            if (ibo == null)
            {
                continue;
            }

            IBOSchedule schedule = GetSecureEntity<IBOSchedule>(ibo.Schedule);

            // Verify if the rule is effective at the filtered time
            var accessReportFilter = base.Filter as global::Lantedor.Synergis.Reporting.AccessControl.AccessReportFilter;
            if (accessReportFilter != null)
            {
                // The coverage check runs only when both a timestamp and a schedule exist, so a
                // rule with no schedule, or a filter with no timestamp, always includes the rule.
                if (accessReportFilter.Timestamp != null && schedule != null)
                {
                    var coverage = global::Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage.CoverageSerializer.Deserialize(schedule.XmlData);

                    if (!coverage.IsTimeCovered(accessReportFilter.Timestamp.Value))
                        continue;
                }
            }

            // The label is the rule name with its schedule in parentheses, for example "Lobby
            // (Weekdays)"; a rule without a schedule uses resource string 708 in place of the
            // schedule name.
            string scheduleName = ((schedule != null) ? schedule.Name : TLanguage.GetString(708));
            string ruleLabel = ibo.Name + " (" + scheduleName + ")";
            foreach (Guid cardholderGuid in ibo.GetAllCardholder(true))
            {
                // ApplySecurity returning Guid.Empty means this cardholder is filtered out for the
                // current user, so the cardholder is not listed.
                if (ApplySecurity("CardholderGuid", cardholderGuid) == Guid.Empty)
                {
                    continue;
                }

                // The entry and its membership string are created only the first time a cardholder
                // appears, so GetMemebrshipInfo runs once per cardholder.
                if (!dictionary.ContainsKey(cardholderGuid))
                {
                    dictionary.Add(cardholderGuid, new CardholderResultInfo());
                    dictionary[cardholderGuid].GroupMembership = GetMemebrshipInfo(cardholderGuid);
                }

                // Positive rules go to GrantedRules and the others to DeniedRules, separated by
                // commas. For example, positive rules "Lobby (Weekdays)" and then "Lab (Always)"
                // give "Lobby (Weekdays), Lab (Always)".
                if (ibo.Positive)
                {
                    if (dictionary[cardholderGuid].GrantedRules.Length > 0)
                    {
                        dictionary[cardholderGuid].GrantedRules.Append(", ");
                    }

                    dictionary[cardholderGuid].GrantedRules.Append(ruleLabel);
                }
                else
                {
                    if (dictionary[cardholderGuid].DeniedRules.Length > 0)
                    {
                        dictionary[cardholderGuid].DeniedRules.Append(", ");
                    }

                    dictionary[cardholderGuid].DeniedRules.Append(ruleLabel);
                }
            }
        }

        // The keys are copied because removing entries from a Dictionary while enumerating its
        // Keys throws InvalidOperationException.
        List<Guid> list = new List<Guid>();
        list.AddRange(dictionary.Keys);
        foreach (Guid cardholderGuid in list)
        {
            if (!ValidateCardholder(cardholderGuid))
            {
                dictionary.Remove(cardholderGuid);
            }
        }

        // Validate access point permission
        AccessReportFilter accessReportFilter2 = base.Filter as AccessReportFilter;
        // An empty AccessPoint skips the permission check entirely, and so does an access point
        // that cannot be resolved.
        if (accessReportFilter2.AccessPoint != Guid.Empty)
        {
            IBOAccessPoint entity = base.Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessReportFilter2.AccessPoint);
            if (entity != null)
            {
                // The parent permission level is computed once for the access point and then
                // compared against every cardholder.
                int parentPermissionLevel = Lantedor.Platform.Common.Core.Troubleshooter.TroubleshooterLogic.GetParentPermissionLevel(base.Proxy, entity);
                // This loop walks the same key snapshot, so removing a cardholder that
                // ValidateCardholder already dropped has no effect.
                foreach (Guid cardholderGuid in list)
                {
                    if (!PermissionLevelSufficient(parentPermissionLevel, cardholderGuid))
                    {
                        dictionary.Remove(cardholderGuid);
                    }
                }
            }
        }

        // CardholderGuid lets AccessReportResult add the name columns; the other three column
        // names match the custom fields returned by GetField.
        DataTable dataTable = new DataTable();
        dataTable.Columns.Add("CardholderGuid", typeof(Guid));
        dataTable.Columns.Add("MemberOf", typeof(string));
        dataTable.Columns.Add("GrantedRules", typeof(string));
        dataTable.Columns.Add("DeniedRules", typeof(string));
        foreach (Guid key in dictionary.Keys)
        {
            var cardHolderInfo = dictionary[key];
            dataTable.Rows.Add(key,
                cardHolderInfo.GroupMembership,
                cardHolderInfo.GrantedRules,
                cardHolderInfo.DeniedRules);
        }

        // The rows are merged before DataReceived and Completed are raised, so listeners see the
        // final data.
        base.Result.MergeResult(dataTable);
        DataReceivedEventArgs e = new DataReceivedEventArgs();
        OnDataReceived(e);
        OnCompleted();
    }

    // Returns true when the entity's permission level is at or below the required one. For
    // example, with a parent level of 3, a cardholder level of 5 fails and 2 passes. The GUID is
    // resolved first as a cardholder group and then as a cardholder.
    private bool PermissionLevelSufficient(int permission, Guid cardholderId)
    {
        // If the GUID resolves to neither, level 7 is used, so the check then passes only when the
        // parent level is 7 or more.
        int permissionLevel = 7;

        var cardholderGroup = base.Proxy.EntityManager.GetEntity<global::Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCardholderGroup>(cardholderId);
        if (cardholderGroup != null)
        {
            permissionLevel = Lantedor.Platform.Common.Core.Troubleshooter.TroubleshooterLogic.GetCardHolderGroupPermissionLevel(base.Proxy, cardholderGroup);
        }
        else
        {
            var cardholder = base.Proxy.EntityManager.GetEntity<global::Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCardholder>(cardholderId);
            if (cardholder != null)
            {
                permissionLevel = Lantedor.Platform.Common.Core.Troubleshooter.TroubleshooterLogic.GetCardholderPermissionLevel(base.Proxy, cardholder);
            }
        }
        return permissionLevel <= permission;
    }

    // Keeps the all-cardholders GUID, and otherwise requires a visible cardholder whose
    // AccessStatus is Always and who has at least one credential whose AccessStatus is Always.
    private bool ValidateCardholder(Guid cardholderId)
    {
        // Add all cardholders
        if (cardholderId == Guids.AllCardholders)
        {
            return true;
        }

        var ibo = GetSecureEntity<IBOCardholder>(cardholderId);
        if (ibo == null)
        {
            return false;
        }

        // Verify cardholder status
        if (ibo.AccessStatus != AccessStatus.Always)
        {
            return false;
        }

        // Verify cardholder credential count
        if (ibo.Credentials.Count == 0)
        {
            return false;
        }

        // Verify cardholder credential status
        foreach (var item in ibo.Credentials)
        {
            var secureEntity = GetSecureEntity<IBOCredential>(item);
            if (secureEntity != null && secureEntity.AccessStatus == AccessStatus.Always)
            {
                return true;
            }
        }

        return false;
    }

    // Returns the names of the cardholder's visible parent groups, joined with ", ", or an empty
    // string if the cardholder cannot be resolved.
    private string GetMemebrshipInfo(Guid cardholderId)
    {
        StringBuilder stringBuilder = new StringBuilder();
        IBOCardholder cardholder = GetSecureEntity<IBOCardholder>(cardholderId);
        if (cardholder == null)
        {
            return string.Empty;
        }

        List<Guid> parents = new List<Guid>();
        // GetAllParents fills the list passed by reference with the cardholder's parents.
        cardholder.GetAllParents(ref parents);
        foreach (Guid guid in parents)
        {
            IBOCardholderGroup group = GetSecureEntity<IBOCardholderGroup>(guid);
            // Parents that do not resolve as a visible cardholder group are left out without
            // leaving a gap in the separators.
            if (group != null)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(", ");
                }

                stringBuilder.Append(group.Name);
            }
        }

        return stringBuilder.ToString();
    }

    protected override Lantedor.Synergis.Reporting.ReportFilterBase CreateReportFilter()
    {
        return new global::Lantedor.Synergis.Reporting.AccessControl.AccessReportFilter();
    }

    protected override Lantedor.Synergis.Reporting.ReportResultBase CreateReportResult()
    {
        return new global::Lantedor.Synergis.Reporting.AccessControl.AccessReportResult();
    }

    // Sets up the default columns: the cardholder name fields, picture, membership and rule
    // columns, plus CardholderGuid and RuleGuid inserted without the flag the others pass. It then
    // adds the cardholder custom fields and sorts by CardholderName ascending.
    protected override void InsertDefaultFields()
    {
        InsertField("CardholderName", true);
        InsertField("CardholderFirstName", true);
        InsertField("CardholderLastName", true);
        InsertField("CardholderPicture", true, true);
        InsertField("MemberOf", true);
        InsertField("GrantedRules", true);
        InsertField("DeniedRules", true);
        InsertField("CardholderGuid");
        InsertField("RuleGuid");
        AddCorrespondingCustomFields(EntityType.Cardholder);
        base.Result.SortDescriptions.Add(new SortDescription("CardholderName", ListSortDirection.Ascending));
    }

    // Moves the rule query chain forward on success, and on failure reports an error and ends the
    // report.
    private void OnProxyEntityQueryCompleted(object sender, EntityQueryCompletedEventArgs e)
    {
        // Completions for other queries sharing the EntityManager event are ignored here.
        if (!VerifyCookie(e.UniqueId))
        {
            return;
        }

        if (e.Success)
        {
            DataReceivedEventArgs e2 = new DataReceivedEventArgs();
            OnDataReceived(e2);
            // When the queue is empty the report is built; otherwise the next query has already
            // started and this handler will run again.
            if (QueryNextRule())
            {
                Execute2();
            }
        }
        else
        {
            // The error message prefers the exception text, then the resource string when
            // ResourceId is not -1, and is otherwise empty.
            string errorMessage = string.Empty;
            if (!string.IsNullOrEmpty(e.Error.ExceptionMessage))
            {
                errorMessage = e.Error.ExceptionMessage;
            }
            else if (e.Error.ResourceId != -1)
            {
                errorMessage = TLanguage.GetString(e.Error.ResourceId);
            }

            // After the error the report completes, and any rules still queued are never queried.
            ThrowError(new ReportQueryError(Lantedor.Sentinel.Common.Config.Enumerations.ReportError.QueryError, errorMessage));
            OnCompleted();
        }
    }

    // These names are shared by GetField, InsertDefaultFields and the columns built in Execute2,
    // so they must stay the same.
    public const string MemberOfField = "MemberOf";

    public const string GrantedSchedulesField = "GrantedRules";

    public const string DeniedSchedulesField = "DeniedRules";

    // Rules that Execute2 reports on; the prefetch and the per-cardholder aggregation both walk
    // this list.
    private List<Guid> m_rules = new List<Guid>();

    // Queue of rule GUIDs that QueryNextRule loads one at a time, front first.
    private readonly List<Guid> m_rulesToQuery = new List<Guid>();

    // Holds per-cardholder data while Execute2 aggregates: the membership text and comma-separated
    // granted and denied rule labels.
    private class CardholderResultInfo
    {
        public string GroupMembership { get; set; }

        public StringBuilder GrantedRules { get; set; }

        public StringBuilder DeniedRules { get; set; }

        public CardholderResultInfo()
        {
            GroupMembership = string.Empty;
            GrantedRules = new StringBuilder();
            DeniedRules = new StringBuilder();
        }
    }
}
