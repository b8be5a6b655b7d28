// Written from its callers in 040 (the page layout a report prints in).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>The layout a report's rows are printed in.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ReportPageLayoutAttribute : Attribute
    {
        public ReportPageLayoutAttribute(PageLayout layout)
        {
            Layout = layout;
        }

        public PageLayout Layout { get; private set; }
    }
}
