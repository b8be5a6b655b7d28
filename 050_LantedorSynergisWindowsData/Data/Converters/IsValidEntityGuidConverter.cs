// Written from its user in 040's troubleshooter filter (a resource its code-behind hands the workspace).
using System;
using System.Globalization;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>True when the id (or the entity's id) names an entity the Directory knows.</summary>
    public sealed class IsValidEntityGuidConverter : WorkspaceConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var entity = value as IBOEntity;
            if (entity != null)
                return true;
            if (!(value is Guid) || (Guid)value == Guid.Empty)
                return false;
            var proxy = (Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)?.Proxy;
            return proxy != null && proxy.EntityManager != null && proxy.EntityManager.GetEntity<IBOEntity>((Guid)value) != null;
        }
    }
}
