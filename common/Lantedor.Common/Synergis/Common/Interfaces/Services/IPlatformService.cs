// Written from its callers in 054 (the video module's Load in the server administration application): the
// application's platform service, which the host registers.
namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IPlatformService
    {
    }
}
