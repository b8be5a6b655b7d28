// Written from its caller in 048 (OuterSlopeStyleConditionConverter).
namespace Lantedor.Epsilon.Common.Interfaces.Pages
{
    /// <summary>A page of the monitoring application (the tile pages), as opposed to a configuration page.</summary>
    public interface IMonitorPage
    {
    }
}
