// Written from its callers in 048 and 054: a component that the workspace creates once per scope and shares.
using System;

namespace Lantedor.Workspace.SharedComponents
{
    /// <summary>Registers the class as a shared component of the given type (id), shared within the scope.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class SharedComponentAttribute : Attribute
    {
        public SharedComponentAttribute(string type, SharedComponentScope scope)
        {
            Type = new Guid(type);
            Scope = scope;
        }

        public Guid Type { get; private set; }

        public SharedComponentScope Scope { get; private set; }
    }
}
