// Stand-in for the recording engine's user-interface proxy adapter (a COM object that is not
// here). The agent creates it and hands it to the engine as IArchiverConfig.UIProxy; nothing
// calls a member of it.
namespace Lantedor.Archiver.Entities
{
    public interface IGxUIProxyAdapterArch
    {
    }

    public class GxUIProxyAdapterArchClass : IGxUIProxyAdapterArch
    {
    }
}
