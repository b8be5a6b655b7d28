using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A visitor: a cardholder checked in for a visit.</summary>
    public interface IBOVisitor : IBOCardholder
    {
        DateTime CheckinDate { get; }
        /// <summary>The cardholder who escorts the visitor; Guid.Empty for none.</summary>
        Guid Escort { get; }
        bool MandatoryEscort { get; }
    }
}
