// Part of the Directory server stand-in: reads one entity element of the Directory file.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Directory.StandIn
{
    internal static class EntityReader
    {
        public static BOEntity Read(DirectoryServer server, XElement element)
        {
            EntityType type;
            if (!System.Enum.TryParse(element.Name.LocalName, out type))
                throw new InvalidDataException("The Directory file names no entity type " + element.Name.LocalName + ".");
            if (type == EntityType.SystemConfiguration)
            {
                foreach (var attribute in element.Attributes())
                    server.SystemConfiguration.Attributes[attribute.Name.LocalName] = attribute.Value;
                foreach (var activity in List(element, "AuditLog"))
                    server.SystemConfiguration.AuditedActivities.Add((ActivityType)System.Enum.Parse(typeof(ActivityType), activity));
                return server.SystemConfiguration;
            }
            Guid id;
            if (!Guid.TryParse((string)element.Attribute("Id"), out id))
                throw new InvalidDataException("The " + type + " element " + (string)element.Attribute("Name") + " has no Id.");
            var entity = Create(server, id, type, element);
            entity.Name = (string)element.Attribute("Name") ?? string.Empty;
            entity.Description = (string)element.Attribute("Description") ?? string.Empty;
            foreach (var parent in List(element, "Parents").Select(Guid.Parse))
            {
                entity.Parents.Add(parent);
                entity.HierarchicalParents.Add(parent);
            }
            foreach (var partition in List(element, "Partitions").Select(Guid.Parse))
                entity.Partitions.Add(partition);
            foreach (var attribute in element.Attributes())
                entity.Attributes[attribute.Name.LocalName] = attribute.Value;
            return entity;
        }

        private static BOEntity Create(DirectoryServer server, Guid id, EntityType type, XElement element)
        {
            Func<DirectoryServer, Guid, BOEntity> create;
            if (server.Creators != null && server.Creators.TryGetValue(type, out create))
                return create(server, id);
            switch (type)
            {
                case EntityType.IntrusionUnit:
                case EntityType.IntrusionArea:
                case EntityType.IntrusionUnitInput:
                    return IntrusionEntityReader.Create(server, id, type, element);
                case EntityType.Camera:
                    return new BOCamera(server, id)
                    {
                        VideoEncoderDevice = GuidOf(element, "Encoder"),
                        PtzLockDelay = (long?)element.Attribute("PtzLockDelay") ?? 0,
                        PtzIdleDelay = (long?)element.Attribute("PtzIdleDelay") ?? 0,
                        PtzIdleAction = EnumOf<PtzIdleActionType>(element, "PtzIdleAction"),
                        PtzIdleActionNumber = (int?)element.Attribute("PtzIdleActionNumber") ?? 0
                    };
                case EntityType.VideoUnit:
                    // A video unit runs when its element says Running="true"; its cameras run with it.
                    var unit = new BOEntity(server, id, type);
                    if ((bool?)element.Attribute("Running") == true) unit.SetRunningState(DateTime.UtcNow, RunningState.Running);
                    unit.ChangedFlags = ValidFlags.None;
                    return unit;
                case EntityType.VideoEncoderDevice:
                    return new BOVideoEncoderDevice(server, id) { CameraId = GuidOf(element, "Camera") };
                case EntityType.Application:
                    return new BOApplication(server, id)
                    {
                        AppType = EnumOf<ApplicationType>(element, "AppType"),
                        ApplicationVersion = (string)element.Attribute("Version") ?? string.Empty,
                        MachineName = (string)element.Attribute("Machine") ?? string.Empty,
                        LoggedUser = GuidOf(element, "User")
                    };
                case EntityType.User:
                case EntityType.UserGroup:
                    var user = new BOUser(server, id, type)
                    {
                        Password = (string)element.Attribute("Password"),
                        SecurityLevel = (byte?)(int?)element.Attribute("PtzPriority") ?? 254,
                        IsAdministrator = (bool?)element.Attribute("Administrator") ?? false
                    };
                    foreach (var privilege in List(element, "Privileges"))
                        user.Privileges.Add(PrivilegeId(privilege));
                    foreach (var priority in element.Elements("PtzPriority"))
                        user.PtzPriorities.Add(new PtzPriority(Guid.Parse((string)priority.Attribute("Task")), (int)priority.Attribute("Priority")));
                    return user;
                case EntityType.Server:
                    return new BOServer(server, id);
                case EntityType.Role:
                    var role = new BORole(server, id)
                    {
                        RoleType = GuidOf(element, element.Attribute("RoleType") != null ? "RoleType" : "Type"),
                        SpecificXml = element.Element("SpecificXml") != null ? InnerXml(element.Element("SpecificXml")) : element.Elements().Select(e => e.ToString()).FirstOrDefault() ?? string.Empty,
                        PrivateXml = InnerXml(element.Element("PrivateXml"))
                    };
                    // The role's whole configuration document holds its specific XML.
                    role.XmlInfo = new Lantedor.Synergis.Common.XmlBusinessObjects.Role.XmlRole { XmlInfo = role.SpecificXml }.Serialize();
                    return role;
                default:
                    return ParkingEntityReader.Create(server, id, type, element) ?? AccessControlEntityReader.Create(server, id, type, element) ?? new BOEntity(server, id, type);
            }
        }

        /// <summary>A privilege named as in <see cref="Privilege"/> (PtzControl, ...) or by its Guid.</summary>
        private static Guid PrivilegeId(string text)
        {
            Guid id;
            if (Guid.TryParse(text, out id)) return id;
            var field = typeof(Privilege).GetField(text, BindingFlags.Public | BindingFlags.Static);
            if (field == null || field.FieldType != typeof(Privilege))
                throw new InvalidDataException("No privilege is named " + text + ".");
            return (Privilege)field.GetValue(null);
        }

        /// <summary>The one element inside, as text; null when there is none.</summary>
        private static string InnerXml(XElement element)
        {
            var inner = element?.Elements().FirstOrDefault();
            return inner?.ToString();
        }

        private static string[] List(XElement element, string name)
        {
            return ((string)element.Attribute(name) ?? string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static Guid GuidOf(XElement element, string name)
        {
            var text = (string)element.Attribute(name);
            return text == null ? Guid.Empty : Guid.Parse(text);
        }

        private static T EnumOf<T>(XElement element, string name) where T : struct
        {
            var text = (string)element.Attribute(name);
            return text == null ? default(T) : (T)System.Enum.Parse(typeof(T), text, true);
        }
    }
}
