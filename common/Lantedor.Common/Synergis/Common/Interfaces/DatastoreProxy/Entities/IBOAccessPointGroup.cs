namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A group of access points (a door, an elevator, a turnstile).</summary>
    public interface IBOAccessPointGroup : IBOEntity
    {
    }
}
