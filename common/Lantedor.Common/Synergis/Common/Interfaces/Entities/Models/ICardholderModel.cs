using System;

namespace Lantedor.Synergis.Common.Interfaces.Entities.Models
{
    /// <summary>The cardholder a credential entry control creates credentials for.</summary>
    public interface ICardholderModel
    {
        /// <summary>The cardholder's entity guid; empty for one not created yet.</summary>
        Guid Entity { get; }

        string Name { get; }
    }
}
