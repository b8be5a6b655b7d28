// Written from its users in 054's XAML and code-behind (lists of cameras, monitors and archive sources by id).
using System;
using System.Globalization;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>An entity's name, from its id (or the entity itself); the id as text when the Directory does not know it.</summary>
    public sealed class EntityToNameConverter : WorkspaceConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var entity = value as IBOEntity;
            if (entity != null)
                return entity.Name;
            if (!(value is Guid))
                return value == null ? string.Empty : value.ToString();
            var proxy = (Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)?.Proxy;
            entity = proxy != null && proxy.EntityManager != null ? proxy.EntityManager.GetEntity<IBOEntity>((Guid)value) : null;
            return entity != null ? entity.Name : value.ToString();
        }
    }
}
