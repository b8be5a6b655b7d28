// Written from its callers in 048 (TileLayout): the alarm monitoring page keeps no tile history.
namespace Lantedor.Epsilon.Common.Interfaces.Pages
{
    /// <summary>The alarm monitoring page.</summary>
    public interface IAlarmPage
    {
    }
}
