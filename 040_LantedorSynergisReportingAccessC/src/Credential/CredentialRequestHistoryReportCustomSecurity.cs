using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using System.Diagnostics.CodeAnalysis;
using Lantedor.Synergis.Windows.Data;
using FeatureManager = Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Synergis.Reporting.AccessControl.Credential
{
    /// <summary>
    ///     Custom security for card issuance and printing report.
    /// </summary>
    public class CredentialRequestHistoryReportCustomSecurity : ITaskCustomSecurity
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="CredentialRequestHistoryReportCustomSecurity" /> class.
        /// </summary>
        public CredentialRequestHistoryReportCustomSecurity()
        {
            // Execution is denied until Initialize confirms the feature, so an uninitialized
            // instance never allows the report.
            this.CanExecute = false;
        }

        /// <summary>
        ///     Gets a value indicating whether the task can execute.
        /// </summary>
        public bool CanExecute { get; private set;}

        /// <summary>
        ///     Initializes the security with the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Validation is done in Guard class")]
        public void Initialize(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");

            // The report is enabled only when this feature id is available, which ties it to the
            // printing license.
            this.CanExecute = FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(new[] { "b0587a28-8377-42c8-ace5-a6a115f55a10" });
        }
    }
}
