/*
 * Cardholder activity result that adds nothing to its base result class.
 */
namespace Lantedor.Synergis.Reporting.AccessControl
{
    using Lantedor.Synergis.Reporting;

    public class CardholderActivityReportResult: ActivityReportResultBase
    {
    }
}
