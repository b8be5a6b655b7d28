using System;

namespace Lantedor.Diagnostics.Logging
{
    /// <summary>Lists a method among the commands a diagnostic console offers, under a group name.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class UserCommandAttribute : Attribute
    {
        public UserCommandAttribute(string group = null)
        {
            Group = group;
        }

        public string Group { get; private set; }
    }

    /// <summary>Marks a method callable from a debugging console.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class DebugMethodAttribute : Attribute
    {
        /// <summary>The command's name in the console; the method's name when null.</summary>
        public string DisplayName { get; set; }

        public string Description { get; set; }
    }
}
