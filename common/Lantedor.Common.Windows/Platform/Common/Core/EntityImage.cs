using System;
using System.Windows.Media;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Common.Core
{
    /// <summary>The images shown for entities.</summary>
    public static class EntityImage
    {
        /// <summary>The small image of the entity's type; null for an entity the proxy does not know.</summary>
        public static ImageSource GetSmallImage(IDatastoreProxy proxy, Guid entityGuid)
        {
            var entity = proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
            return entity == null ? null : ImageProvider.GetImageSource(entity.Type.GetSmallImage());
        }

        /// <summary>
        /// The small image of the entity (043 asks again when an entity's icon changes); the entities here carry no
        /// icon of their own, so it is their type's image whether or not a custom one is asked for.
        /// </summary>
        public static ImageSource GetSmallImage(IDatastoreProxy proxy, Guid entityGuid, bool useCustomIcon)
        {
            return GetSmallImage(proxy, entityGuid);
        }
    }
}
