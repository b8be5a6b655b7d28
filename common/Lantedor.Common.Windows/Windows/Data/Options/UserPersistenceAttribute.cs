// Written from its callers in 054 and 039.
using System;

namespace Lantedor.Windows.Data.Options
{
    /// <summary>An option stored for the current user.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class UserPersistenceAttribute : Attribute
    {
        public UserPersistenceAttribute(string name)
            : this(name, false)
        {
        }

        public UserPersistenceAttribute(string name, bool isRoaming)
        {
            Name = name;
            IsRoaming = isRoaming;
        }

        /// <summary>Gets the name the option is stored under.</summary>
        public string Name { get; private set; }

        /// <summary>Gets whether the option follows the user to every machine (stored with the user in the Directory).</summary>
        public bool IsRoaming { get; private set; }
    }
}
