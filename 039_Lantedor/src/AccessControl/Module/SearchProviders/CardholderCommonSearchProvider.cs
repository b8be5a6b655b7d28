/*
 * Turns the cardholder search filter's criteria into a paged entity query for cardholders,
 * cardholder groups or credentials, and describes the result columns for each. BuildQuery picks
 * the query class from which named filters are applied. FillQuery then copies each present
 * criterion from SearchFields onto that query through one of three private fill methods.
 * DefineFields chooses the column set from EntityTypes, and GetField creates and caches the column
 * definitions this provider adds itself. InitializeQueryParameters sets extra ValidFlags from the
 * query's entity types, and MergeAssociatedColumns merges associated report data once for
 * cardholder GUIDs and once for credential GUIDs.
 */
namespace Lantedor.AccessControl.Module.SearchProviders
{
    using Lantedor.Platform.Windows.Controls.Filters;
    using Lantedor.Platform.Windows.Controls.Search;
    using Lantedor.Platform.Windows.Controls.Search.Enumerations;
    using Lantedor.Platform.Windows.Controls.Search.Providers;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Reporting;
    using Lantedor.Synergis.Reporting.AccessControl.Filters;
    using Lantedor.Synergis.Windows.Data.Converters;
    using Lantedor.Synergis.Windows.Data.DataSet;
    using Lantedor.Synergis.Windows.Data.Fields;
    using Lantedor.Synergis.Windows.Data.Search;
    using System;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Cardholder, cardholder group and credential search provider.
    /// </summary>
    [EntitySearchProviderAttribute(
        EntityType.CardholderGroup,
        EntityType.Cardholder,
        EntityType.Credential)]
    public sealed class CardholderCommonSearchProvider : SearchProvider<EntityPageQuery>
    {
        /// <summary>
        /// Created lazily by the SearchFilter getter and reused after that, so BuildQuery and the
        /// filter UI see the same filter instance and its applied state.
        /// </summary>
        private CardholderCommonSearchFilter m_searchFilter;

        public override ISearchFilter SearchFilter
        {
            get
            {
                // The filter is only created once a Workspace exists, because Initialize needs it;
                // until then the getter returns null and BuildQuery falls back to the base query.
                if (Workspace != null && m_searchFilter == null)
                {
                    m_searchFilter = new CardholderCommonSearchFilter();
                    m_searchFilter.Initialize(Workspace);
                }

                return m_searchFilter;
            }
        }

        public override void FillQuery()
        {
            // The base fill runs first, then the subclass-specific fill adds its criteria on top.
            // If Query is none of the three page query types, for example a plain base query, only
            // the base fill applies.
            base.FillQuery();

            if (Query is CardholderPageQuery)
            {
                FillCardholderQuery();
            }
            else if (Query is CardholderGroupPageQuery)
            {
                FillCardholderGroupQuery();
            }
            else if (Query is CredentialPageQuery)
            {
                FillCredentialQuery();
            }
        }

        public override IField GetField(string fieldName)
        {
            IField field;

            // Fields already inserted are returned from the base cache, so each custom definition
            // below is built once per provider and later calls take this branch.
            if (ContainsField(fieldName))
            {
                field = base.GetField(fieldName);
            }
            else
            {
                switch (fieldName)
                {
                    case "CardholderFirstName":
                        field = new Field(fieldName, typeof(string), true, 237);
                        break;
                    case "CardholderLastName":
                        field = new Field(fieldName, typeof(string), true, 238);
                        break;
                    case "CardholderActivationDate":
                        // Date columns get a UTC-to-text converter for both screen display and
                        // printing, built with the current Workspace and the field name.
                        field = new Field(fieldName, typeof(DateTime), true, 1731)
                        {
                            DisplayValueConverter = new UtcTimeToStringConverter(Workspace, fieldName),
                            PrintValueConverter = new UtcTimeToStringConverter(Workspace, fieldName)
                        };
                        break;
                    case "CardholderExpirationDate":
                        field = new Field(fieldName, typeof(DateTime), true, 828)
                        {
                            DisplayValueConverter = new UtcTimeToStringConverter(Workspace, fieldName),
                            PrintValueConverter = new UtcTimeToStringConverter(Workspace, fieldName)
                        };
                        break;
                    case "Description":
                        field = new Field(fieldName, typeof(string), true, 118);
                        break;
                    case "AccessStatus":
                        field = new Field(fieldName, typeof(AccessStatus), true, 2346);
                        break;
                    case "CredentialStatus":
                        field = new Field(fieldName, typeof(AccessStatus), true, 2347);
                        break;
                    case "CardholderEmail":
                        // The name is passed as a literal here, but it equals fieldName in this
                        // case, so the cached key matches later ContainsField lookups.
                        field = new Field("CardholderEmail", typeof(string), true, 1885);
                        break;
                    case "CredentialName":
                        field = new Field(fieldName, typeof(string), true, 113);
                        break;
                    case "CredentialFormat":
                        field = new Field(fieldName, typeof(string), true, 2046);
                        break;
                    case "CredentialActivationDate":
                        field = new Field(fieldName, typeof(DateTime), true, 1731)
                        {
                            DisplayValueConverter = new UtcTimeToStringConverter(Workspace, fieldName),
                            PrintValueConverter = new UtcTimeToStringConverter(Workspace, fieldName)
                        };
                        break;
                    case "CredentialExpirationDate":
                        field = new Field(fieldName, typeof(DateTime), true, 828)
                        {
                            DisplayValueConverter = new UtcTimeToStringConverter(Workspace, fieldName),
                            PrintValueConverter = new UtcTimeToStringConverter(Workspace, fieldName)
                        };
                        break;
                    default:
                        field = base.GetField(fieldName);
                        break;
                }

                // Only non-null definitions are cached; a name that neither this switch nor the
                // base knows yields null, is not inserted and is looked up again on the next call.
                if (field != null)
                {
                    InsertField(field);
                }
            }

            return field;
        }

        /// <summary>
        /// Create the query depending on the current filter.
        /// </summary>
        protected override EntityPageQuery BuildQuery() // NOSONAR - Cognitive Complexity
        {
            // The checks run in a fixed order, so cardholder filters take priority: with FirstName
            // and CredentialStatus both applied the result is a CardholderPageQuery. Only filters
            // whose IsApplied is true count. CredentialName and CardholderGroups are grouped with
            // the cardholder filters here, so applying one of them alone also yields a cardholder
            // query.
            var filter = SearchFilter as CardholderCommonSearchFilter;

            if (filter != null)
            {
                //Cardholder filters
                if (filter.Filters.Any(x => (x.FilterName == "CardholderActivationDate"
                    || x.FilterName == "CardholderExpirationDate"
                    || x.FilterName == "AccessStatus"
                    || x.FilterName == "FirstName"
                    || x.FilterName == "LastName"
                    || x.FilterName == "CardholderEmail"
                    || x.FilterName == "CardholderPicture"
                    || x.FilterName == "CredentialName"
                    || x.FilterName == "CardholderGroups")
                    && x.IsApplied))
                {
                    return new CardholderPageQuery();
                }
                //Cardholder group filters
                else if (filter.Filters.Any(x => (x.FilterName == "CardholderType"
                    && x.IsApplied)))
                {
                    // Reached only when no cardholder filter is applied and CardholderType is;
                    // FillCardholderGroupQuery then reads that criterion to pick group types.
                    return new CardholderGroupPageQuery();
                }
                //Credential filters
                else if (filter.Filters.Any(x => (x.FilterName == "CredentialStatus"
                    || x.FilterName == "CredentialAssigned"
                    || x.FilterName == "Cardholder"
                    || x.FilterName == "CredentialData")
                    && x.IsApplied))
                {
                    return new CredentialPageQuery();
                }
            }

            // When no filter is applied, or the filter is not a CardholderCommonSearchFilter, the
            // base decides the query type.
            return base.BuildQuery();
        }

        /// <summary>
        /// Searchs the fields list definition.
        /// </summary>
        protected override void DefineFields() // NOSONAR cognitive complexity
        {
            // Clearing first keeps repeated calls from adding columns twice when EntityTypes
            // changes.
            ClearFields();

            // Only cardholders are searched.
            if (EntityTypes != null && EntityTypes.Count == 1 && EntityTypes[0] == EntityType.Cardholder)
            {
                // Example: EntityTypes holding only Cardholder yields name, picture, email, both
                // dates, description and access status columns, then the cardholder custom fields.
                InsertField("CardholderFirstName", true);
                InsertField("CardholderLastName", true);
                InsertField("CardholderPicture", true, true);
                InsertField("CardholderEmail", true);
                InsertField("CardholderActivationDate", true);
                InsertField("CardholderExpirationDate", true);
                InsertField("Description", true);
                InsertField("AccessStatus", true);

                InsertCustomFields();
            }
            //Search for cardholders groups
            else if (EntityTypes != null && EntityTypes.Count == 1 && EntityTypes[0] == EntityType.CardholderGroup)
            {
                // A search limited to cardholder groups uses the base column set unchanged.
                base.DefineFields();
            }
            //Seach for only Credentials
            else if (EntityTypes != null && EntityTypes.Count == 1 && EntityTypes[0] == EntityType.Credential)
            {
                // Credential-only searches show the credential's own columns plus the owning
                // cardholder's name, then only custom fields that belong to credentials.
                InsertField("CredentialName", true);
                InsertField("CardholderName", true);
                InsertField("CredentialFormat", true, true);
                InsertField("CredentialActivationDate", true);
                InsertField("CredentialExpirationDate", true);
                InsertField("Description", true);
                InsertField("CredentialStatus", true);

                AddCorrespondingCustomFields(EntityType.Credential);
            }
            else
            {
                // Entity name fields.
                AddNameField();

                // Mixed or unspecified searches, including a null EntityTypes, get the common
                // entity columns plus both cardholder and credential columns, so every row type in
                // the result has columns to fill.
                InsertField("CardholderFirstName", true);
                InsertField("CardholderLastName", true);
                InsertField("CardholderPicture", true, true);
                InsertField("CardholderEmail", true);
                InsertField("CardholderActivationDate", true);
                InsertField("CardholderExpirationDate", true);
                InsertField("AccessStatus", true);

                // Description & Role.
                AddRoleField();
                AddDescriptionField();

                // Creation time.
                AddCreationTimeField();

                // Credential info columns
                InsertField("CredentialFormat", true, true);
                InsertField("CredentialActivationDate", true);
                InsertField("CredentialExpirationDate", true);
                InsertField("CredentialStatus", true);

                // Entity custom fields columns.
                InsertCustomFields();
            }
        }

        /// <summary>
        /// Initialize search parameters.
        /// </summary>
        protected override void InitializeQueryParameters(EntityPageQuery query)
        {
            // Flags are ORed onto whatever the base set, so nothing the base requested is dropped.
            // A query for both cardholders and credentials ends up with the union, which is the
            // four cardholder flags.
            base.InitializeQueryParameters(query);

            if (query.EntityTypes.Contains(EntityType.Cardholder))
            {
                query.ValidFlag = query.ValidFlag | ValidFlags.CanShowIsCredentialExpired;
                query.ValidFlag = query.ValidFlag | ValidFlags.CanShowHasValidCredential;
                query.ValidFlag = query.ValidFlag | ValidFlags.CanShowAreCredentialsAssigned;
                query.ValidFlag = query.ValidFlag | ValidFlags.CanShowAreCredentialsSuspended;
            }

            if (query.EntityTypes.Contains(EntityType.Credential))
            {
                query.ValidFlag = query.ValidFlag | ValidFlags.CanShowIsCredentialExpired;
                query.ValidFlag = query.ValidFlag | ValidFlags.CanShowHasValidCredential;
                query.ValidFlag = query.ValidFlag | ValidFlags.CanShowAreCredentialsAssigned;
            }

            // If there are certain type of entity can have run, then we should always ask for their run state.
            foreach (var entityType in query.EntityTypes)
            {
                // One running-capable type is enough to request the run state for the whole query,
                // so the loop stops at the first match.
                if (GlobalTypes.DoesSupportRunning(entityType))
                {
                    query.ValidFlag = query.ValidFlag | ValidFlags.CanShowIsRunning;
                    break;
                }
            }
        }

        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            bool result;
            // A Guid column is merged twice under temporary names, first as CardholderGuid and
            // then as CredentialGuid, so rows of either kind get their associated data. The
            // original name is restored afterwards so the table keeps its Guid column. Because of
            // &&, the credential merge is skipped when the cardholder merge returns false.
            if (dataColumn.ColumnName == "Guid")
            {
                dataColumn.ColumnName = "CardholderGuid";
                result = ReportMergingMethods.Merge(Workspace, dataTable, dataColumn);
                dataColumn.ColumnName = "CredentialGuid";
                result = result && ReportMergingMethods.Merge(Workspace, dataTable, dataColumn);
                dataColumn.ColumnName = "Guid";
            }
            else
            {
                result = ReportMergingMethods.Merge(Workspace, dataTable, dataColumn);
            }

            // The base merge runs only when this provider's merges returned true, and its result
            // is combined into the return value.
            return result && base.MergeAssociatedColumns(dataTable, dataColumn);
        }

        private void FillCardholderGroupQuery()
        {
            var cardholderGroupQuery = (CardholderGroupPageQuery)Query;

            // Group types are only changed when a CardholderType criterion exists; otherwise the
            // entity types set by the base fill stay as they are.
            if (SearchFields.ContainsKey("CardholderType"))
            {
                //Cardholder type criteria
                EnumCriteria<SearchCardholderTypes> searchTypes =
                    (EnumCriteria<SearchCardholderTypes>)SearchFields["CardholderType"].Value;

                // The list is rebuilt from the selected types. Tracing both selections: Cardholder
                // adds CardholderGroup and sets VisitorGroupsOnly to false, then Visitor adds
                // VisitorGroup and sets it to null, meaning no restriction. Visitor alone gives
                // true. With neither selected the list stays empty and VisitorGroupsOnly keeps its
                // prior value.
                cardholderGroupQuery.EntityTypes.Clear();

                if (searchTypes.Contains(SearchCardholderTypes.Cardholder))
                {
                    cardholderGroupQuery.EntityTypes.Add(EntityType.CardholderGroup);
                    cardholderGroupQuery.VisitorGroupsOnly = false;
                }

                if (searchTypes.Contains(SearchCardholderTypes.Visitor))
                {
                    cardholderGroupQuery.EntityTypes.Add(EntityType.VisitorGroup);

                    if (!searchTypes.Contains(SearchCardholderTypes.Cardholder))
                    {
                        cardholderGroupQuery.VisitorGroupsOnly = true;
                    }
                    else
                    {
                        cardholderGroupQuery.VisitorGroupsOnly = null;
                    }
                }
            }
        }

        private void FillCardholderQuery()
        {
            var cardholderQuery = (CardholderPageQuery)Query;

            // Cardholder is added to the entity types and visitors are excluded before any
            // optional criterion is applied.
            cardholderQuery.EntityTypes.Add(EntityType.Cardholder);
            cardholderQuery.VisitorsOnly = false;

            //First and last name
            if (SearchFields.ContainsKey("FirstName"))
            {
                StringCriteria firstName = (StringCriteria)SearchFields["FirstName"].Value;
                // A name filter is applied only if it has text after trimming, but the untrimmed
                // value is stored, so "  Ann " is searched as typed while "   " is ignored.
                if (!string.IsNullOrEmpty(firstName.Value.Trim()))
                {
                    cardholderQuery.FirstNameSearchMode = firstName.SearchMode;
                    cardholderQuery.FirstName = firstName.Value;
                }
            }

            if (SearchFields.ContainsKey("LastName"))
            {
                StringCriteria lastName = (StringCriteria)SearchFields["LastName"].Value;
                if (!string.IsNullOrEmpty(lastName.Value.Trim()))
                {
                    cardholderQuery.LastNameSearchMode = lastName.SearchMode;
                    cardholderQuery.LastName = lastName.Value;
                }
            }

            if (SearchFields.ContainsKey("CardholderActivationDate"))
            {
                // Dates are not copied as entered; FlattenTime converts the date criterion into
                // the form the query's date properties take.
                cardholderQuery.ActivationDate =
                    FlattenTime(SearchFields["CardholderActivationDate"].Value as DateTimeCriteria);
            }

            if (SearchFields.ContainsKey("CardholderExpirationDate"))
            {
                cardholderQuery.ExpirationDate =
                    FlattenTime(SearchFields["CardholderExpirationDate"].Value as DateTimeCriteria);
            }

            if (SearchFields.ContainsKey("CardholderGroups"))
            {
                // The as-cast makes a criterion of another type a no-op instead of an exception.
                var groupCriteria = SearchFields["CardholderGroups"].Value as EntityCriteria;

                if (groupCriteria != null)
                {
                    cardholderQuery.CardholderGroups = groupCriteria.IncludedEntities;
                }
            }

            if (SearchFields.ContainsKey("CustomFields"))
            {
                var customFieldCriteria = SearchFields["CustomFields"].Value as CustomFieldCriteria;

                if (customFieldCriteria != null)
                {
                    // Custom field filter values are appended, so entries added earlier to the
                    // query's list are kept.
                    cardholderQuery.CustomFields.AddRange(customFieldCriteria.FilterValues);
                }
            }

            if (SearchFields.ContainsKey("AccessStatus"))
            {
                var accessCriteria = SearchFields["AccessStatus"].Value as EnumCriteria<AccessStatus>;

                // The null check is on ItemsList, while the statuses added come from Value.
                if (accessCriteria != null && accessCriteria.ItemsList != null)
                {
                    cardholderQuery.AccessStatus.AddRange(accessCriteria.Value);
                }
            }

            if (SearchFields.ContainsKey("CredentialName"))
            {
                var credentialCriteria = SearchFields["CredentialName"].Value as StringCriteria;

                if (credentialCriteria != null)
                {
                    cardholderQuery.CredentialName = credentialCriteria.Value;
                    cardholderQuery.CredentialNameSearchMode = credentialCriteria.SearchMode;
                }
            }

            if (SearchFields.ContainsKey("CredentialStatus"))
            {
                var credentialStatusCriteria = SearchFields["CredentialStatus"].Value as EnumCriteria<AccessStatus>;

                if (credentialStatusCriteria != null)
                {
                    cardholderQuery.CredentialStatus = credentialStatusCriteria.Value;
                }
            }

            if (SearchFields.ContainsKey("CardholderEmail"))
            {
                var cardholderEmailCriteria = SearchFields["CardholderEmail"].Value as StringCriteria;
                if (cardholderEmailCriteria != null)
                {
                    cardholderQuery.Email = cardholderEmailCriteria.Value;
                    cardholderQuery.EmailSearchMode = cardholderEmailCriteria.SearchMode;
                }
            }

            if (SearchFields.ContainsKey("CardholderPicture"))
            {
                var searchAssignmentsCriteria = SearchFields["CardholderPicture"].Value as EnumCriteria<SearchAssignments>;

                if (searchAssignmentsCriteria != null)
                {
                    // Picture assignment maps to a nullable flag: both options give null, meaning
                    // either, Assigned alone gives true and Unassigned alone gives false. If
                    // neither is selected the property is left unchanged.
                    if (searchAssignmentsCriteria.ItemsList.Contains(SearchAssignments.Assigned)
                        && searchAssignmentsCriteria.ItemsList.Contains(SearchAssignments.Unassigned))
                    {
                        cardholderQuery.AssignedPicture = null; //Both options selected
                    }
                    else if (searchAssignmentsCriteria.ItemsList.Contains(SearchAssignments.Assigned))
                    {
                        //Only assigned one selected
                        cardholderQuery.AssignedPicture = true;
                    }
                    else if (searchAssignmentsCriteria.ItemsList.Contains(SearchAssignments.Unassigned))
                    {
                        //Only unassigned selected
                        cardholderQuery.AssignedPicture = false;
                    }
                }
            }

            // The unique ID string and its format ID are added to two parallel lists at the same
            // time, so entries at the same index belong together.
            if (SearchFields.ContainsKey("CredentialData"))
            {
                var credentialCriteria = SearchFields["CredentialData"].Value as CredentialCriteria;
                if (credentialCriteria != null)
                {
                    cardholderQuery.CredentialUniqueID.Add(credentialCriteria.QueryString);
                    cardholderQuery.CredentialFormatType.Add(credentialCriteria.Builder.Definition.FormatID);
                }
            }
        }

        private void FillCredentialQuery()
        {
            var credentialQuery = (CredentialPageQuery)Query;

            //Credential name
            if (SearchFields.ContainsKey("EntityName"))
            {
                // As with cardholder names, whitespace-only text is ignored while non-blank text
                // is stored untrimmed.
                StringCriteria entityName = (StringCriteria)SearchFields["EntityName"].Value;
                if (!string.IsNullOrEmpty(entityName.Value.Trim()))
                {
                    credentialQuery.Name = entityName.Value;
                    credentialQuery.NameSearchMode = entityName.SearchMode;
                }
            }

            //Description
            if (SearchFields.ContainsKey("Description"))
            {
                StringCriteria descriptionCriteria = SearchFields["Description"].Value as StringCriteria;
                if (descriptionCriteria == null)
                {
                    return;
                }

                credentialQuery.Description = descriptionCriteria.Value;
                credentialQuery.DescriptionSearchMode = descriptionCriteria.SearchMode;
            }

            //Cardholder(s) to which the credential is assigned
            if (SearchFields.ContainsKey("Cardholder"))
            {
                var cardholderCriteria = SearchFields["Cardholder"].Value as EntityCriteria;

                if (cardholderCriteria == null)
                {
                    return;
                }

                //we dont want to use the cardholder criteria if it is the all cardholder object
                if (credentialQuery.Cardholders.Count == 0 &&
                    cardholderCriteria.IncludedEntities.Count > 0 &&
                    !cardholderCriteria.IncludedEntities.Contains(Guids.AllCardholders))
                {
                    credentialQuery.Cardholders = cardholderCriteria.IncludedEntities;
                }
            }

            //Cardholders group in which the credential assigned cardholders belongs to 
            if (SearchFields.ContainsKey("CardholderGroups"))
            {
                var groupCriteria = SearchFields["CardholderGroups"].Value as EntityCriteria;

                if (groupCriteria == null)
                {
                    return;
                }

                // Credentials are filtered through the groups of the cardholders they are assigned
                // to.
                credentialQuery.CardholderGroups = groupCriteria.IncludedEntities;
            }

            //Custom field data
            if (SearchFields.ContainsKey("CustomFields"))
            {
                var customFieldCriteria = SearchFields["CustomFields"].Value as CustomFieldCriteria;

                if (customFieldCriteria != null)
                {
                    credentialQuery.CustomFields.AddRange(customFieldCriteria.FilterValues);
                }
            }

            //Credential status
            if (SearchFields.ContainsKey("CredentialStatus"))
            {
                var credentialStatusCriteria = SearchFields["CredentialStatus"].Value as EnumCriteria<AccessStatus>;

                // Statuses are appended to AccessStatus on the credential query, while
                // FillCardholderQuery stores the same criterion in CredentialStatus.
                if (credentialStatusCriteria != null && credentialStatusCriteria.ItemsList != null)
                {
                    credentialQuery.AccessStatus.AddRange(credentialStatusCriteria.Value);
                }
            }

            //Assignement
            if (SearchFields.ContainsKey("CredentialAssigned"))
            {
                var searchAssignmentsCriteria = SearchFields["CredentialAssigned"].Value as EnumCriteria<SearchAssignments>;

                if (searchAssignmentsCriteria != null)
                {
                    // Assigned becomes null when both options are selected, meaning no
                    // restriction. With a single selection only the matching inner check sets true
                    // or false, and with neither selected it is left as it was.
                    if (searchAssignmentsCriteria.ItemsList.Contains(SearchAssignments.Assigned) && searchAssignmentsCriteria.ItemsList.Contains(SearchAssignments.Unassigned))
                    {
                        credentialQuery.Assigned = null; //Both options selected
                    }
                    else
                    {
                        if (searchAssignmentsCriteria.ItemsList.Contains(SearchAssignments.Assigned))
                        {
                            credentialQuery.Assigned = true;
                        }

                        if (searchAssignmentsCriteria.ItemsList.Contains(SearchAssignments.Unassigned))
                        {
                            credentialQuery.Assigned = false;
                        }
                    }
                }
            }

            //CredentialFormat & UniqueId search
            if (SearchFields.ContainsKey("CredentialData"))
            {
                // Same parallel-list rule as the cardholder query: the unique ID and its format ID
                // are appended together so their positions match.
                var credentialCriteria = SearchFields["CredentialData"].Value as CredentialCriteria;
                if (credentialCriteria != null)
                {
                    credentialQuery.UniqueID.Add(credentialCriteria.QueryString);
                    credentialQuery.FormatType.Add(credentialCriteria.Builder.Definition.FormatID);
                }
            }
        }
    }
}
