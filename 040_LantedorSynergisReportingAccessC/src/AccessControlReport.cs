/*
 * Declares an abstract base for access control reports, derived from ProxyReport, with no members
 * of its own.
 */
namespace Lantedor.Synergis.Reporting.AccessControl
{
    public abstract class AccessControlReport : ProxyReport
    {
        protected AccessControlReport()
        {
        }
    }
}
