// Written from its callers (040's asset reports print an entity column by the entity's name).
using System;
using System.Globalization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>A field holding an entity's id, shown as the entity's name (empty when the entity is unknown).</summary>
    public class EntityGuidToNameConverter : FieldConverter
    {
        private IWorkspace m_workspace;

        public EntityGuidToNameConverter(string fieldName)
            : base(fieldName)
        {
        }

        public override void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
        }

        protected override object ConvertValue(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Guid) || m_workspace == null || m_workspace.Proxy == null)
            {
                return string.Empty;
            }

            var entity = m_workspace.Proxy.EntityManager.GetEntity<IBOEntity>((Guid)value);
            return entity != null ? entity.Name : string.Empty;
        }
    }
}
