using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A cardholder group: its member cardholders and groups.</summary>
    public interface IBOCardholderGroup : IBOEntity
    {
        void AddChild(Guid child);

        void RemoveChild(Guid child);
    }
}
