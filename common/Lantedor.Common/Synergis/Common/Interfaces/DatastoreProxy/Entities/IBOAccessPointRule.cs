namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An access rule: who may pass which access points, and when.</summary>
    public interface IBOAccessPointRule : IBOEntity
    {
    }
}
