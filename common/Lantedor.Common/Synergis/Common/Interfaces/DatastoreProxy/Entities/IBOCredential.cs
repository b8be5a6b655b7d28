using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A credential entity (a card, a PIN, a plate) as the client modules read and change it.</summary>
    public interface IBOCredential : IBOEntity
    {
        /// <summary>The cardholder or visitor the credential is assigned to; empty when unassigned.</summary>
        Guid Cardholder { get; set; }

        AccessStatus AccessStatus { get; set; }

        DateTime ActivationDate { get; set; }

        DateTime ExpirationDate { get; set; }

        /// <summary>The credential's encoded identifier as the directory stores it.</summary>
        string XmlData { get; set; }
    }
}
