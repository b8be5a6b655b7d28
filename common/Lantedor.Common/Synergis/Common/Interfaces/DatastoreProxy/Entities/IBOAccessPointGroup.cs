namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A door, area, elevator or zone entity (its Type tells which).</summary>
    public interface IBOAccessPointGroup : IBOEntity
    {
    }
}
