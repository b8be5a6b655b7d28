using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.XmlBusinessObjects.SystemConfig;

// Members of the directory interfaces that the client libraries (049, 050) call.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public partial interface IDatastoreProxy
    {
        /// <summary>Raised when a logon has been accepted, before the LoggedOn handlers run.</summary>
        event EventHandler<LoggedOnEventArgs> BeforeLoggedOn;
        /// <summary>The logged-on user's id.</summary>
        Guid CurrentUserGuid { get; }
        ApplicationType ApplicationType { get; }
        /// <summary>True when the user may not see entity names (audit and activity trails are then hidden).</summary>
        bool ObfuscateEntityNames { get; }
        ILogin Login { get; }
    }

    /// <summary>The Directory the proxy logged on to and with what credentials.</summary>
    public partial interface ILogin
    {
        string ActualDirectoryEndpoint { get; }
        int DirectoryPort { get; }
        IUserCredentials UserCredentials { get; }
    }

    public interface IUserCredentials
    {
        /// <summary>The user name, or null for credentials that carry none (e.g. Windows credentials).</summary>
        string TryGetUsername();
    }

    public partial interface IEntityManager
    {
        /// <summary>True when the Directory holds an entity with this id.</summary>
        bool EntityExist(Guid entityGuid);
        /// <summary>Deletes the entity from the Directory; false when it could not be removed.</summary>
        bool RemoveEntity(Guid entityGuid);
        /// <summary>Creates a new entity of the type, to be written by the next update.</summary>
        T CreateEntity<T>(EntityType type) where T : class, IBOEntity;
        IBOUser CurrentUser { get; }

        /// <summary>Runs a query named by its interface (039's unit swap); as the query's own kind is run.</summary>
        WFEntityQueryResult ExecuteEntityQuery(Lantedor.Sentinel.Common.Interfaces.ReportQuery.IEntityQuery query);
    }

    public partial interface ISecurityManager
    {
        /// <summary>True when the logged-on user holds the access level on the entity.</summary>
        bool AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel level, Guid entityGuid);

        // Called by 039's wizards, unit enroller and credential privileges.
        /// <summary>The partitions in which the logged-on user holds the access level on entities of the type.</summary>
        ICollection<Guid> GetAllPartitions(EntityAccessLevel level, EntityType entityType);

        /// <summary>The partitions in which the logged-on user holds the privilege.</summary>
        ICollection<Guid> GetAllPartitions(Guid privilege);

        /// <summary>Those of the partitions given in which the logged-on user holds the privilege.</summary>
        ICollection<Guid> GetAcceptedPartitions(IEnumerable<Guid> partitions, Privilege privilege);
    }
}

namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Access a user holds on an entity through its partitions.</summary>
    [Flags]
    public enum EntityAccessLevel
    {
        None = 0,
        View = 1,
        Modify = 2,
        Add = 4,
        Delete = 8,
        Administration = 16,
        /// <summary>Operating the entity (configuring it, moving it between partitions).</summary>
        Operate = 32,
        // Named by 039's unit enroller (the partitions a unit may be added to).
        ReadWriteDelete = View | Modify | Delete,
        // Named by 039's cardholder wizard: the right to add the entity to a partition (its own bit).
        AddToPartition = 64,
    }
}

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>Entities asked by type.</summary>
    public class EntityTypeQuery : EntityQuery
    {
        private readonly List<EntityTypeQueryData> m_data = new List<EntityTypeQueryData>();
        public List<EntityTypeQueryData> QueryTypeData { get { return m_data; } }
    }

    public class EntityTypeQueryData
    {
        public EntityTypeQueryData(EntityType entityType) { EntityType = entityType; }
        public EntityType EntityType { get; private set; }
    }

    /// <summary>The ids an entity query found.</summary>
    public class EntityQueryResult
    {
        public EntityQueryResult(IEnumerable<Guid> results) { Results = new List<Guid>(results ?? new Guid[0]); }
        public List<Guid> Results { get; private set; }
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class LoggedOnEventArgs : System.EventArgs
    {
    }

    public class LoggedOffEventArgs : System.EventArgs
    {
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBOEntity
    {
        EntityType Type { get; }
        /// <summary>True for an entity shared from another system (federation); it takes no new children.</summary>
        bool Shared { get; }
        /// <summary>True for an entity kept by a synchronizer role.</summary>
        bool Synchronised { get; }
        /// <summary>The partitions the entity is a member of.</summary>
        ICollection<Guid> Partitions { get; }
        /// <summary>True once the entity has been deleted from the Directory.</summary>
        bool Deleted { get; }
        ICollection<Guid> HierarchicalChildren { get; }
        bool AddChild(Guid child);
        bool RemoveChild(Guid child);
        void AddHierarchicalChildren(Guid child);
        void RemoveHierarchicalChildren(Guid child);
    }

    public partial interface IBOPartition : IBOEntity
    {
    }

    public partial interface IBOUser
    {
        /// <summary>The user's saved layouts (UserLayouts XML), private tasks included.</summary>
        string XmlLayouts { get; set; }
        Guid LastSelectedPartition { get; set; }
    }

    public partial interface IBOSystemConfiguration
    {
        /// <summary>The licence of the system; null when it cannot be read.</summary>
        TLicenseInfo License { get; }
        /// <summary>The top-level partitions of the system.</summary>
        List<Guid> RootPartitions { get; }
        List<SystemConfigData> GetSystemConfigElements(SystemConfigurationType type);
        /// <summary>Keeps an element of the system configuration; version -1 (054's wizard gives none) as 050's feature availability writes it.</summary>
        void AddOrUpdateSystemConfigElement(SystemConfigurationType type, Guid elementId, Guid ownerId, string data, int version = -1);
        ICustomField GetCustomField(Guid customFieldGuid);
    }

    public interface IBOUserTask : IBOEntity, Lantedor.Synergis.Common.Interfaces.IUserTask
    {
        new string Name { get; set; }
    }

    /// <summary>The roles that own an entity; enumerated, one owner each (039's pages look for the master or a kind).</summary>
    public interface IEntityOwners : IEnumerable<Lantedor.Synergis.Common.EntityOwnershipInfo>
    {
        Guid MasterRole { get; }
        /// <summary>The external system type of the master role (what kind of role owns the entity).</summary>
        ExternalSystemType MasterRoleType { get; }
        /// <summary>The number of roles that own the entity (040's unit merge method).</summary>
        int Count { get; }
        /// <summary>The application (role) that owns the entity, and the entity's id in its external system (043's manual actions).</summary>
        Guid MasterApplication { get; }
        Guid MasterExternalEntity { get; }
        /// <summary>The roles that own the entity, its master role among them.</summary>
        System.Collections.Generic.ICollection<Guid> Roles { get; }
        /// <summary>True when one of the roles that own the entity is of the kind given (054: federated cameras' stream usage).</summary>
        bool HasOwnerOfType(ExternalSystemType type);
    }

    public partial interface IBOArea : IBOSupportMaps
    {
        /// <summary>True for the root area of a federated Directory.</summary>
        bool IsFederatedDirectory { get; }
        IEntityOwners Owners { get; }
        /// <summary>The cardholders counted present in the area (037's position tracking).</summary>
        IEnumerable<PeopleCountRecord> PeopleCount { get; }

        // The commands of 043's tile menu that act on every intrusion area under the area.
        /// <summary>Arms every intrusion area of the area with the arming given (an intrusion ArmingData, in a library above this one).</summary>
        void ArmIntrusionAreas<TArming>(TArming arming);
        void DisarmIntrusionAreas();
        void TriggerIntrusionAlarm();
    }

    public partial interface IBORole : IBOEntity
    {
        Guid RoleType { get; }
        string SpecificXml { get; set; }
        /// <summary>True when the user administers the partition the role belongs to.</summary>
        bool UserIsPartitionAdmin(Guid userGuid);
    }
}

namespace Lantedor.Synergis.Common.Interfaces
{
    /// <summary>A saved task: a page of a task type with its context, public (an entity) or private (in the user's layouts).</summary>
    public interface IUserTask
    {
        Guid Guid { get; }
        string Name { get; set; }
        Guid TaskType { get; set; }
        Guid TaskSubType { get; set; }
        string Context { get; set; }
    }
}

namespace Lantedor.Sentinel.Common.Interfaces.CustomFields
{
    public enum CustomFieldType
    {
        Text = 0,
        Numeric,
        Decimal,
        Date,
        DateTime,
        Boolean,
        Image,
        EntityReference,
        /// <summary>The name the search results use for an image field.</summary>
        PictureImage = Image,
    }

}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    // In this namespace because every first-commit user of ICustomField (049's search provider and
    // add-entity wizard, 050's search results, 039, 040) imports it, and the wizard imports no other.
    /// <summary>A custom field defined on the system configuration.</summary>
    public interface ICustomField
    {
        Guid Guid { get; }
        string Name { get; }
        CustomFieldType ValueType { get; }
        /// <summary>The entity type the field is defined on.</summary>
        EntityType EntityType { get; }
        /// <summary>True when reports and search results may show the field.</summary>
        bool ShowInReports { get; }
    }
}

namespace Lantedor.Synergis.Common.Config.Enumerations
{
    /// <summary>Kinds of XML elements stored in the system configuration.</summary>
    public enum SystemConfigurationType
    {
        None = 0,
        ActiveDirectoryExtension,
        FeaturesAvailability,
        /// <summary>The map providers and KML layers (047).</summary>
        MapProviders,
        // Named by 054.
        VideoQualityPreset = 1000,
        // Named by 039's access-control tab; distinct values only (the product's numbers are not in the checkout).
        CustomCardFormat = 39000,
        CredentialRequest,
    }
}

namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Who sees a saved task: nobody (unknown task), its owner only, or everyone with access to its partition.</summary>
    public enum UserTaskScope
    {
        None = 0,
        Personal,
        Public,
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    // In this namespace, which 049's search provider, 040's reports and 050's relations all import.
    public partial interface IBOAccessPoint : IBOEntity
    {
        /// <summary>The device (a lock output, a reader) the access point is wired to; empty when none.</summary>
        Guid Device { get; set; }
        /// <summary>The access point group (door, elevator, area) the access point belongs to.</summary>
        Guid GetParentAPG();
        void AddCamera(Guid camera);
        void RemoveCamera(Guid camera);
        // Read by 040's door activity and access rule reports.
        Lantedor.Synergis.Common.Enumerations.AccessPointType AccessPointType { get; set; }
        Lantedor.Synergis.Common.Enumerations.AccessPointSide AccessPointSide { get; set; }
        /// <summary>The area the access point leads into.</summary>
        Guid Area { get; }
        /// <summary>The access point's place among those of its group (040's troubleshooter filter lists them in it).</summary>
        int LogicalOrder { get; set; }
        /// <summary>The type of the entity the access point belongs to (a door, an elevator).</summary>
        Lantedor.Synergis.Common.Enumerations.EntityType ParentAccessPointType { get; }
        // Read and set by 039's door, elevator and zone pages, wizards and contextual actions.
        /// <summary>The state of the device the access point is wired to.</summary>
        DeviceState DeviceState { get; set; }
        /// <summary>The door, elevator or zone the access point belongs to; empty for the other two.</summary>
        Guid Door { get; }
        Guid Elevator { get; }
        Guid Zone { get; }
        /// <summary>The access point's settings, as the unit's extension serializes them.</summary>
        string XmlData { get; set; }
        /// <summary>Whether two credentials are needed to pass through the access point.</summary>
        bool TwoManRuleEnabled { get; set; }
    }
}

namespace Lantedor.Synergis.Common.Interfaces.Datastore
{
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;


    public interface IBONetwork : IBOEntity
    {
        ICollection<Guid> Servers { get; }
        void AddSubNetwork(Guid network);
        void RemoveSubNetwork(Guid network);
        void AddServer(Guid server);
        void RemoveServer(Guid server);
    }

    public interface IBOIntrusionArea : IBOEntity
    {
        List<Guid> Cameras { get; set; }
    }

    public interface IBOLprUnit : IBOEntity
    {
        List<Guid> Devices { get; }
    }

    /// <summary>What child types a custom entity type accepts.</summary>
    public interface ICustomEntityTypeDescriptor
    {
        ICollection<EntityType> ChildEntityTypesSupported { get; }
        ICollection<Guid> ChildCustomEntityTypesSupported { get; }
    }

    public interface IBOCustomEntity : IBOEntity
    {
        Guid CustomEntityType { get; }
        /// <summary>Null when the custom entity type is not known on this system.</summary>
        ICustomEntityTypeDescriptor TypeDescriptor { get; }
    }

}

namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Names an enum value by the number of its translated string.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumerationAttribute : Attribute
    {
        public EnumerationAttribute(int resourceId) { ResourceId = resourceId; }
        /// <summary>054 names the resource as a named argument; -1 stands for none.</summary>
        public EnumerationAttribute() { ResourceId = -1; }
        public int ResourceId { get; set; }
        /// <summary>The large image of the value (its icon in navigation bars), or None.</summary>
        public Lantedor.Sentinel.Common.Enumerations.Images.LargeImage LargeImage { get; set; }
        /// <summary>The small image of the value (its icon in lists and trees), or None.</summary>
        public Lantedor.Sentinel.Common.Enumerations.Images.SmallImage SmallImage { get; set; }
        /// <summary>False for a value the lists of the enumeration do not offer (039's OSDP baud rates hide Auto).</summary>
        public bool Visible { get; set; } = true;
        /// <summary>The value's place when the values are listed (054's analog monitor connection types).</summary>
        public int Priority { get; set; }
        /// <summary>The number of the value's translated details text; -1 for none (054's video error messages).</summary>
        public int ResourceIdDetails { get; set; } = -1;
    }

    public static class EnumerationAttributeExtensions
    {
        /// <summary>The [Enumeration] attribute of the enum value's field, or null.</summary>
        public static EnumerationAttribute GetEnumerationAttribute(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field == null ? null : (EnumerationAttribute)Attribute.GetCustomAttribute(field, typeof(EnumerationAttribute));
        }
    }
}
