// Written from its callers in 054 (the video module names it).
namespace Lantedor.Platform.Common
{
    public static class ExceptionFactory
    {
    }
}
