// Written from its callers in 054 (the restore wizard's backup folder): a server's information service, which the
// remote folder picker browses the server's folders through.
namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IServerInformationService
    {
    }
}
