// Written from its callers in 054 and 039.
using System;

namespace Lantedor.Windows.Data.Options
{
    /// <summary>An option stored for every user of this machine.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class MachinePersistenceAttribute : Attribute
    {
        public MachinePersistenceAttribute(string name)
        {
            Name = name;
        }

        /// <summary>Gets the name the option is stored under.</summary>
        public string Name { get; private set; }
    }
}
