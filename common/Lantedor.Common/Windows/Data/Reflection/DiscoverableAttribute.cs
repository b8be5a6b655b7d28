// The client module framework: switches a class of a module's assembly out of the module's discovery.
using System;

namespace Lantedor.Windows.Data.Reflection
{
    /// <summary>With false, the module does not discover the class (no command, component, service, page or tab is made of it).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class DiscoverableAttribute : Attribute
    {
        public DiscoverableAttribute(bool isDiscoverable)
        {
            IsDiscoverable = isDiscoverable;
        }

        public bool IsDiscoverable { get; private set; }
    }
}
