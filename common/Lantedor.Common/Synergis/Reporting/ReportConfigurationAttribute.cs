// Written from its callers in 040 (the class that holds a report's configuration: columns, sort, limits).
using System;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>Names the class a report's configuration is kept in.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ReportConfigurationAttribute : Attribute
    {
        public ReportConfigurationAttribute(Type configurationType)
        {
            ConfigurationType = configurationType;
        }

        public Type ConfigurationType { get; private set; }
    }
}
