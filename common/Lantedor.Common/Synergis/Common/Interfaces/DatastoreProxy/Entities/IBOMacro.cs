// Written from its callers in 054 (the CCTV keyboard starts a macro by its logical id).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOMacro : IBOEntity
    {
    }
}
