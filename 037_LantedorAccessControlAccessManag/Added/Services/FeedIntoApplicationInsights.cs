
namespace Lantedor.AccessControl.AccessManager.Services
{
    internal class FeedIntoApplicationInsights
    {
    }
}
