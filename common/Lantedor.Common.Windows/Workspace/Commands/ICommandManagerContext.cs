// Written from its callers in 048 (TileLayout) and 054.
namespace Lantedor.Workspace.Commands
{
    /// <summary>Where the workspace's commands run and what they act on.</summary>
    public interface ICommandManagerContext
    {
        /// <summary>Gets whether commands run on this workstation (not for a remote one).</summary>
        bool IsLocal { get; }

        /// <summary>Takes the active page and its selection again as what the commands act on.</summary>
        void UpdateContext();
    }
}
