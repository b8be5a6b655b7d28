// Written from its callers in 054 (the archive transfer and restore pages read the agents of an archiver).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An archiver agent, an entity of the Directory.</summary>
    public partial interface IBOArchiverAgent : IBOEntity
    {
    }
}
