namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A visitor: a cardholder checked in for a visit.</summary>
    public interface IBOVisitor : IBOCardholder
    {
    }
}
