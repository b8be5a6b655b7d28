// Written from its caller (ShapeItem): what the fields of an event say about an entity on a map.
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Platform.Maps.Helpers
{
    public static class MapFieldsCollectionHelper
    {
        /// <summary>True when the event's alarm has the entity among its attached entities.</summary>
        public static bool IsAttachedToAlarm(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Guid entityId, FieldsCollection fields)
        {
            Guid alarmGuid = fields.GetValueOrDefault<Guid>("AlarmGuid");
            if (alarmGuid == Guid.Empty || entityId == Guid.Empty || workspace?.Proxy == null)
            {
                return false;
            }
            var alarm = workspace.Proxy.EntityManager.GetEntity<IBOAlarm>(alarmGuid);
            return alarm != null && alarm.AttachedEntities.Contains(entityId);
        }

        /// <summary>True when the entity is the event's source.</summary>
        public static bool IsSourceOf(Guid entityId, FieldsCollection fields)
        {
            return entityId != Guid.Empty && (fields.GetValueOrDefault<Guid>("SourceEntityGuid") == entityId || fields.GetValueOrDefault<Guid>("AlarmSourceGuid") == entityId);
        }
    }
}
