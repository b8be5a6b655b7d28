// Written from its callers (040's asset reports show an entity column by the entity's name).
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Synergis.Reporting
{
    public static class ReportHelper
    {
        /// <summary>A cell showing the name of the entity whose id the row's column holds.</summary>
        public static DataTemplate BuildEntityDataTemplate(IWorkspace workspace, string columnName)
        {
            var converter = new EntityGuidToNameConverter(columnName);
            converter.Initialize(workspace);
            return new FieldTemplate(converter);
        }
    }
}
