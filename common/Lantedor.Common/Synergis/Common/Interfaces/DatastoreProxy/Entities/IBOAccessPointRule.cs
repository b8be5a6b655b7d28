using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An access rule: the cardholders it grants or denies on its schedule.</summary>
    public interface IBOAccessPointRule : IBOEntity
    {
        /// <summary>True when the rule grants access, false when it denies it.</summary>
        bool Positive { get; set; }

        void AddCardholder(Guid cardholder);

        void RemoveCardholder(Guid cardholder);
    }
}
