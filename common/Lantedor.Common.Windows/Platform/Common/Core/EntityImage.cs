using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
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

        /// <summary>
        /// The small image of the entity (043 asks again when an entity's icon changes); the entities here carry no
        /// icon of their own, so it is their type's image whether or not a custom one is asked for.
        /// </summary>
        public static ImageSource GetSmallImage(IDatastoreProxy proxy, Guid entityGuid, bool useCustomIcon)
        {
            return GetSmallImage(proxy, entityGuid);
        }

        /// <summary>The large image of the entity's type; null for an entity the proxy does not know.</summary>
        public static ImageSource GetLargeImage(IDatastoreProxy proxy, Guid entityGuid, bool isFederated, bool isGhost, Guid customIcon)
        {
            var entity = proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
            return entity == null ? null : ImageProvider.GetImageSource(entity.Type.GetLargeImage());
        }

        /// <summary>
        /// The image of a command that acts on an entity and all its children (043's recursive area commands): the
        /// image with a small second copy of it in its lower right corner.
        /// </summary>
        public static ImageSource RenderRecursiveImage(BitmapSource image)
        {
            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawImage(image, new Rect(0, 0, image.Width, image.Height));
                context.DrawImage(image, new Rect(image.Width / 2, image.Height / 2, image.Width / 2, image.Height / 2));
            }
            var result = new RenderTargetBitmap(image.PixelWidth, image.PixelHeight, image.DpiX, image.DpiY, PixelFormats.Pbgra32);
            result.Render(visual);
            result.Freeze();
            return result;
        }
    }
}
