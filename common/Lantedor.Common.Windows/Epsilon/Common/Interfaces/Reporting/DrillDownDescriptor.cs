// Written from its callers in 054.
namespace Lantedor.Epsilon.Common.Interfaces.Reporting
{
    public class DrillDownDescriptor
    {
    }
}
