namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A person who holds credentials.</summary>
    public interface IBOCardholder : IBOEntity
    {
        /// <summary>The cardholder's picture as stored (an encoded image), or null.</summary>
        byte[] Picture { get; }
    }
}
