// Written from its callers (040's asset reports show an entity column by the entity's name; 054's restore wizard).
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

        /// <summary>The text of a report query's error (054's restore wizard): a network error's own, else the error
        /// retrieving data from the server (as 040's credential report words them).</summary>
        public static string GetErrorString(Lantedor.Sentinel.Common.Config.Enumerations.ReportError error)
        {
            return error == Lantedor.Sentinel.Common.Config.Enumerations.ReportError.NetworkError
                ? Lantedor.Sentinel.Resources.TLanguage.GetString((int)Lantedor.Sentinel.Common.Enumerations.TaskStringID.TaskNetworkError)
                : Lantedor.Sentinel.Resources.TLanguage.GetString((int)Lantedor.Sentinel.Common.Enumerations.CommunStringID.CommunErrorRetrievingDataFromServer);
        }
    }
}
