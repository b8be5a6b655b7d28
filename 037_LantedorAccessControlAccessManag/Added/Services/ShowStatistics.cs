
namespace Lantedor.AccessControl.AccessManager.Services
{
    internal class ShowStatistics
    {
    }
}
