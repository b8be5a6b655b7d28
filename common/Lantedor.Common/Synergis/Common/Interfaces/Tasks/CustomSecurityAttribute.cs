// Written from its callers: 040's credential request history report ([CustomSecurity(typeof(...))]).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tasks
{
    /// <summary>Names the task's custom security class (an ITaskCustomSecurity with a public parameterless constructor).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class CustomSecurityAttribute : Attribute
    {
        public CustomSecurityAttribute(Type securityType)
        {
            SecurityType = securityType;
        }

        public Type SecurityType { get; private set; }
    }
}
