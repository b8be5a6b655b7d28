namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A group of cardholders.</summary>
    public interface IBOCardholderGroup : IBOEntity
    {
    }
}
