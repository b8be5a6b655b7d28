// Written from their callers in 049 (entity search providers and the search presenter) and 042 (the
// intrusion kit's entity manager asks for given entities).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>
    /// A page of entities found by type, name, description, partition, owner role and custom field values;
    /// the Directory answers with the ids of the page (one more than the page size tells that a next page exists).
    /// </summary>
    public class EntityPageQuery : EntityQuery, IQuery, IEntityQuery
    {
        private readonly EntityTypeCollection m_entityTypes = new EntityTypeCollection();
        private List<ExternalSystemType> m_entityExternalSystemTypes = new List<ExternalSystemType>();
        private readonly List<CustomFieldFilterValue> m_customFields = new List<CustomFieldFilterValue>();
        private readonly List<Guid> m_excludedGuids = new List<Guid>();
        private readonly List<Guid> m_entityGuids = new List<Guid>();
        private readonly StateFilter m_state = new StateFilter();

        public EntityPageQuery()
        {
            Partition = new List<Guid>();
            ExcludedPartitions = new List<Guid>();
        }

        /// <summary>The entity types searched, each with the sub types it is restricted to.</summary>
        public EntityTypeCollection EntityTypes { get { return m_entityTypes; } }

        /// <summary>True when only the ids of the entities found are wanted (039's drill-downs).</summary>
        public bool GuidsOnly { get; set; }

        /// <summary>The entities searched; empty for any entity.</summary>
        public List<Guid> EntityGuids
        {
            get { return m_entityGuids; }
            set
            {
                m_entityGuids.Clear();
                if (value != null)
                    m_entityGuids.AddRange(value);
            }
        }

        /// <summary>The data groups loaded for the entities found.</summary>
        public ValidFlags ValidFlag { get; set; }

        /// <summary>Searched name; null or empty searches every name.</summary>
        public string Name { get; set; }

        public StringSearchMode NameSearchMode { get; set; }

        /// <summary>Searched description; null or empty searches every description.</summary>
        public string Description { get; set; }

        public StringSearchMode DescriptionSearchMode { get; set; }

        /// <summary>The partitions the entities must be members of; empty for any partition.</summary>
        public List<Guid> Partition { get; set; }

        /// <summary>The partitions the entities must not be members of.</summary>
        public List<Guid> ExcludedPartitions { get; set; }

        /// <summary>True to search the sub partitions of the partitions too.</summary>
        public bool ExpandPartitions { get; set; }

        /// <summary>The role that owns the entities; Guid.Empty for any owner.</summary>
        public Guid ExternalSystem { get; set; }

        /// <summary>True to keep only the entities whose master role is <see cref="ExternalSystem"/>.</summary>
        public bool ExternalSystemMasterOnly { get; set; }

        /// <summary>The kinds of owner roles the entities may come from; empty for any.</summary>
        public List<ExternalSystemType> EntityExternalSystemTypes { get { return m_entityExternalSystemTypes; } set { m_entityExternalSystemTypes = value ?? new List<ExternalSystemType>(); } }

        /// <summary>The custom field values the entities must have.</summary>
        public List<CustomFieldFilterValue> CustomFields { get { return m_customFields; } }

        /// <summary>Entities left out of the results.</summary>
        public List<Guid> ExcludedGuids { get { return m_excludedGuids; } }

        /// <summary>The running states the entities must have on or off.</summary>
        public StateFilter State { get { return m_state; } }

        /// <summary>One-based page index.</summary>
        public int Page { get; set; }

        /// <summary>Entities in a page.</summary>
        public int PageSize { get; set; }

        /// <summary>True to find nothing for an empty searched text instead of every entity.</summary>
        public bool StrictResults { get; set; }

        // Set by 039's entity browser (a count of the matches first, then the pages ordered by name).
        /// <summary>True to ask the Directory for the number of matches only.</summary>
        public bool CountOnly { get; set; }

        /// <summary>The order of the entities found, by name.</summary>
        public SortingOption NameOrder { get; set; }
    }

    /// <summary>A page query of applications, restricted to some kinds of applications.</summary>
    public class ApplicationPageQuery : EntityPageQuery
    {
        private readonly List<ApplicationType> m_appTypes = new List<ApplicationType>();

        /// <summary>The kinds of applications searched; empty for every kind.</summary>
        public List<ApplicationType> AppTypes { get { return m_appTypes; } }
    }

    /// <summary>A custom field value that the entities found must have.</summary>
    public class CustomFieldFilterValue : Lantedor.Sentinel.Common.Interfaces.CustomFields.ICustomFieldRange
    {
        public CustomFieldFilterValue(Guid customField, object value)
        {
            CustomField = customField;
            Value = value;
        }

        public Guid CustomField { get; private set; }

        public object Value { get; private set; }

        /// <summary>How a text value is matched.</summary>
        public StringSearchMode SearchMode { get; set; }
    }

    /// <summary>The states an entity must have off.</summary>
    public class StateFilter
    {
        public States MustBeOff { get; private set; }

        public void StateMustBeOff(States state)
        {
            MustBeOff |= state;
        }

        public States MustBeOn { get; private set; }

        public void StateMustBeOn(States state)
        {
            MustBeOn |= state;
        }
    }
}
