namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An interface module (board) of an access-control unit; UniqueId is "BoardType_interface".</summary>
    public interface IBOInterfaceModule : IBOEntity
    {
        string UniqueId { get; }
    }
}
