using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A visitor: a cardholder checked in for a visit, read as the visitor reports read a visitor.</summary>
    public interface IBOVisitor : IBOCardholder, IVisitorInfo
    {
        // Named by both bases: the visitor's own.
        new string Name { get; }
        new string FirstName { get; }
        new string LastName { get; }
        new string EmailAddress { get; }
        new DateTime ActivationDate { get; }
        new DateTime ExpirationDate { get; }
        new Guid Picture { get; }
        new string Description { get; set; }
    }
}
