using System;
using System.Linq;

namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The privileges a user needs to see the class (a task, a command): any one of them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class PrivilegeSecurityAttribute : Attribute
    {
        public PrivilegeSecurityAttribute(params string[] privileges)
        {
            Privileges = (privileges ?? new string[0]).Select(p => new Guid(p)).ToArray();
        }

        public Guid[] Privileges { get; private set; }

        /// <summary>The privileges listed (054's vault options: a user needs all of them to export to the format).</summary>
        public Guid[] RequiredPrivileges => Privileges;
    }
}
