// Written from its callers in 051: names a diagnostic tool's step.
using System;

namespace Lantedor.Diagnostics.Common
{
    [AttributeUsage(AttributeTargets.Method)]
    public class DiagnosticMethodAttribute : Attribute
    {
        public DiagnosticMethodAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
