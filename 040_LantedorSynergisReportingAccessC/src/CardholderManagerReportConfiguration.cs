namespace Lantedor.Synergis.Reporting.AccessControl
{
    using Lantedor.Synergis.Reporting;

    /// <summary>
    /// Keeps this report out of client applications; it is shown only where its task configuration
    /// allows.
    /// </summary>
    public class CardholderManagerReportConfiguration : DefaultReportConfiguration
    {
        /// <summary>
        /// Gets a value indicating whether the report is shown in the clients.
        /// </summary>
        public override bool ShowInClients => false;
    }
}
