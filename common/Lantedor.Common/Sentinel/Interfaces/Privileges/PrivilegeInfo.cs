using System;

namespace Lantedor.Sentinel.Common.Interfaces.Privileges
{
    /// <summary>Whether a user holds a privilege on an entity. The default value grants nothing.</summary>
    public struct PrivilegeInfo
    {
        public PrivilegeInfo(Guid privilege, bool isGranted) : this()
        {
            Privilege = privilege;
            IsGranted = isGranted;
        }

        public Guid Privilege { get; private set; }

        public bool IsGranted { get; private set; }
    }
}
