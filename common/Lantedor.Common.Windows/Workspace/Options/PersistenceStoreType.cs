// Written from its caller in 054 (the video tile reads the keyboard shortcuts stored in the registry).
namespace Lantedor.Workspace.Options
{
    /// <summary>Where a workstation's options are stored.</summary>
    public enum PersistenceStoreType
    {
        /// <summary>The user's settings on this machine.</summary>
        Registry,
        /// <summary>The user's settings kept by the Directory, on any machine.</summary>
        Directory,
    }
}
