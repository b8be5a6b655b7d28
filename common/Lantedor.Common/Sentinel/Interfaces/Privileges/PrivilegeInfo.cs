namespace Lantedor.Sentinel.Common.Interfaces.Privileges
{
    /// <summary>Whether a user holds a privilege on an entity. The default value grants nothing.</summary>
    public struct PrivilegeInfo
    {
        public PrivilegeInfo(bool isGranted) : this()
        {
            IsGranted = isGranted;
        }

        public bool IsGranted { get; private set; }
    }
}
