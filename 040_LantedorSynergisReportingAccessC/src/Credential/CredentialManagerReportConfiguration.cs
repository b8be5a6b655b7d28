using Lantedor.Synergis.Reporting;

namespace Lantedor.Synergis.Reporting.AccessControl.Credential
{
    /// <summary>
    /// Configure the CredentialManagerReport.
    /// </summary>
    public class CredentialManagerReportConfiguration : DefaultReportConfiguration
    {
        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether report can be show in in client or not.
        /// </summary>
        public override bool ShowInClients => false;

        #endregion
    }
}
