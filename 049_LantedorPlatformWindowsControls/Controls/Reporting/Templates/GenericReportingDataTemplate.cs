// Written from its callers (040's reports show their time columns with DateTimeTemplateCtl).
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Synergis.Reporting.Templates
{
    /// <summary>A cell made of a <typeparamref name="T"/> showing one field of the bound row (the field's name is its Tag).</summary>
    public class GenericReportingDataTemplate<T> : DataTemplate where T : FrameworkElement
    {
        public GenericReportingDataTemplate(IWorkspace workspace, string fieldName)
        {
            var cell = new FrameworkElementFactory(typeof(T));
            cell.SetValue(FrameworkElement.TagProperty, fieldName);
            VisualTree = cell;
        }
    }
}
