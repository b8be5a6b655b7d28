// Written from its callers in 054 and 039.
using System;

namespace Lantedor.Windows.Data.Options
{
    /// <summary>An option stored for the current user on this machine only.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class LocalPersistenceAttribute : Attribute
    {
        public LocalPersistenceAttribute(string name)
        {
            Name = name;
        }

        /// <summary>Gets the name the option is stored under.</summary>
        public string Name { get; private set; }
    }
}
