using System;

namespace Lantedor.RoleManagement
{
    /// <summary>Names the class that gives the Config Tool a role's creation and configuration pages.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class RoleSupportAttribute : Attribute
    {
        public RoleSupportAttribute(Type supportType)
        {
            SupportType = supportType;
        }

        public Type SupportType { get; private set; }
    }
}
