// Written from its callers: 040's credential request history report, whose custom security allows the task only
// when a licensed feature is available ([CustomSecurity] names the class).
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Synergis.Common.Interfaces.Tasks
{
    /// <summary>A task's own check, beside its privileges, of whether the user may run it.</summary>
    public interface ITaskCustomSecurity
    {
        /// <summary>True when the task may run (known after <see cref="Initialize"/>).</summary>
        bool CanExecute { get; }

        /// <summary>Makes the check against the workspace's system.</summary>
        void Initialize(IWorkspace workspace);
    }
}
