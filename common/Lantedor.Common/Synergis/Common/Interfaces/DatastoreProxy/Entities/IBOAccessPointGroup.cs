namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
<<<<<<< HEAD
    /// <summary>A door, area, elevator or zone entity (its Type tells which).</summary>
=======
    /// <summary>A group of access points (a door, an elevator, a turnstile).</summary>
>>>>>>> main
    public interface IBOAccessPointGroup : IBOEntity
    {
    }
}
