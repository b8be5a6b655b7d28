namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A credential (card, PIN, plate) and the cardholder it is assigned to.</summary>
    public interface IBOCredential : IBOEntity
    {
    }
}
