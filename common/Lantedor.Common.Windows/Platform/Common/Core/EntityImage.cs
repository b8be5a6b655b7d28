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

        /// <summary>The small image of the entity; its custom icon is not drawn here, so the type's image stands for it.</summary>
        public static ImageSource GetSmallImage(IDatastoreProxy proxy, Guid entityGuid, bool isFederated, bool isGhost, Guid customIcon)
        {
            return GetSmallImage(proxy, entityGuid);
        }

        /// <summary>The large image of the entity's type; null for an entity the proxy does not know.</summary>
        public static ImageSource GetLargeImage(IDatastoreProxy proxy, Guid entityGuid, bool isFederated, bool isGhost, Guid customIcon)
        {
            var entity = proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
            return entity == null ? null : ImageProvider.GetImageSource(entity.Type.GetLargeImage());
        }
    }
}
