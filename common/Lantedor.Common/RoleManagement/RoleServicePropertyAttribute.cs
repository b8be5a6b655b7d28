using System;
using Lantedor.ServiceModel;

namespace Lantedor.RoleManagement
{
    /// <summary>
    /// Marks the class the server process loads for a role: the name of the role's service, how
    /// its domain is loaded, and the process it runs in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class RoleServicePropertyAttribute : Attribute
    {
        public RoleServicePropertyAttribute(string name, LoadingStrategyType loadingStrategy)
        {
            Name = name;
            LoadingStrategy = loadingStrategy;
        }

        public string Name { get; private set; }
        public LoadingStrategyType LoadingStrategy { get; private set; }
        public bool IsSingleInstance { get; set; }
        public string ProcessName { get; set; }
    }
}
