// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.Incident
{
    public class IncidentDataEntry
    {
    }
}
