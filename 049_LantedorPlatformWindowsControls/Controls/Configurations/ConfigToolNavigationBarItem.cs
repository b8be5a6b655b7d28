// Written from its callers in 049 (ConfigurationPage builds its navigation bar from these items).
using System;
using System.Collections.Generic;
using Lantedor.Common.Controls.Converters;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Tasks;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// An item of a Config Tool page's navigation bar: the entity types (and role types) its entity browser
    /// lists and the browser views it uses, or the custom items it holds, and the sub-task it stands for.
    /// </summary>
    public class ConfigToolNavigationBarItem : Lantedor.Windows.Controls.NavigationBarItem
    {
        private readonly EntityTypeCollection m_entityTypes;

        private readonly List<Guid> m_roles;

        /// <summary>An item listing one entity type, standing for that type.</summary>
        public ConfigToolNavigationBarItem(EntityType entityType)
            : this(new[] { entityType }, null, null, null, entityType)
        {
        }

        /// <summary>
        /// An item listing the entity types and the roles of the given role types, in the given views. An enum
        /// sub-task (a SubTask or an EntityType) is also the item's content and names it.
        /// </summary>
        public ConfigToolNavigationBarItem(IEnumerable<EntityType> entityTypes, IEnumerable<Guid> roles, Type defaultViewType, Type partitionViewType, object subTask)
        {
            m_entityTypes = new EntityTypeCollection(entityTypes);
            m_roles = new List<Guid>(roles ?? new Guid[0]);
            DefaultViewType = defaultViewType;
            PartitionViewType = partitionViewType;
            SubTask = subTask;
            if (subTask is Enum)
            {
                Content = subTask;
                ApplyText((Enum)subTask);
            }
        }

        /// <summary>An item listing the entity types in the given views.</summary>
        public ConfigToolNavigationBarItem(IEnumerable<EntityType> entityTypes, Type defaultViewType, Type partitionViewType, object subTask)
            : this(entityTypes, null, defaultViewType, partitionViewType, subTask)
        {
        }

        /// <summary>A sub-item standing for a custom item (a page that is not an entity list); its Content is the custom item.</summary>
        public ConfigToolNavigationBarItem(TaskCustomItem customItem)
            : this(null, null, null, null, null)
        {
            Content = customItem;
            ApplyText(customItem);
        }

        /// <summary>An item of a sub-task made of custom items.</summary>
        public ConfigToolNavigationBarItem(SubTask subTask, IList<Lantedor.Windows.Controls.NavigationBarItem> subItems)
            : this(null, null, null, null, subTask)
        {
            SubItems = subItems;
        }

        /// <summary>Gets the entity types the item's entity browser lists.</summary>
        public IEntityTypeCollection EntityTypes
        {
            get { return m_entityTypes; }
        }

        /// <summary>Gets the role types whose roles the item's entity browser lists.</summary>
        public IList<Guid> Roles
        {
            get { return m_roles; }
        }

        /// <summary>Gets the custom items of the item, or null when it lists entities.</summary>
        public IList<Lantedor.Windows.Controls.NavigationBarItem> SubItems { get; private set; }

        /// <summary>Gets the entity browser view used without partitions, or null.</summary>
        public Type DefaultViewType { get; private set; }

        /// <summary>Gets the entity browser view used when partitions are shown, or null.</summary>
        public Type PartitionViewType { get; private set; }

        /// <summary>Gets what the item stands for: a SubTask or an EntityType value, or null.</summary>
        public object SubTask { get; private set; }

        /// <summary>Gets whether one of the item's views shows partitions (is or derives from EntityBrowserPartitionView).</summary>
        public bool SupportsPartitions
        {
            get { return IsPartitionView(DefaultViewType) || IsPartitionView(PartitionViewType); }
        }

        private static bool IsPartitionView(Type viewType)
        {
            return viewType != null && typeof(EntityBrowserPartitionView).IsAssignableFrom(viewType);
        }

        /// <summary>Names the item after the value's [Enumeration] text and image, else after the value itself.</summary>
        private void ApplyText(Enum value)
        {
            Header = EnumToTextConverter.ConvertEnumToText(value);
            EnumerationAttribute attribute = value.GetEnumerationAttribute();
            if (attribute != null)
            {
                Image = ImageProvider.GetImageSource(attribute.LargeImage);
            }
        }
    }
}
