// Written from its users in 054's XAML and code-behind (the icons beside entities in its lists).
using System;
using System.Globalization;
using Lantedor.Platform.Common.Core;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>The small image of an entity's type, from its id (or the entity itself); null when the Directory does not know it.</summary>
    public sealed class EntityToIconConverter : WorkspaceConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var proxy = (Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)?.Proxy;
            var entity = value as IBOEntity;
            Guid id = entity != null ? entity.EntityGuid : value is Guid ? (Guid)value : Guid.Empty;
            if (proxy == null || proxy.EntityManager == null || id == Guid.Empty)
                return null;
            return EntityImage.GetSmallImage(proxy, id);
        }
    }
}
