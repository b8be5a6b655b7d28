namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An intrusion unit (alarm panel) entity of the directory.</summary>
    public partial interface IBOIntrusionUnit : IBOEntity
    {
    }
}
