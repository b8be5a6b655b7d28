using System.Collections.Generic;
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An access rule: who may pass which access points, and when.</summary>
    public interface IBOAccessPointRule : IBOEntity
    {
        /// <summary>True for a rule that grants access, false for one that denies it.</summary>
        bool Positive { get; set; }
        /// <summary>The schedule the rule applies in.</summary>
        Guid Schedule { get; set; }
        List<Guid> AccessPoint { get; }
        /// <summary>The cardholders and groups named by the rule.</summary>
        List<Guid> Cardholders { get; }
        /// <summary>The cardholders and groups the rule applies to (Guids.AllCardholders for everyone).</summary>
        List<Guid> AllCardholders { get; }
        /// <summary>The cardholders the rule applies to, groups expanded when asked.</summary>
        IEnumerable<Guid> GetAllCardholder(bool expandGroups);
        // Written by 039's drill-downs.
        /// <summary>Adds the cardholder (or group) to the rule; false when it was there already.</summary>
        bool AddCardholder(Guid cardholder);
        /// <summary>Removes the cardholder from the rule; false when it was not there.</summary>
        bool RemoveCardholder(Guid cardholder);
    }
}
