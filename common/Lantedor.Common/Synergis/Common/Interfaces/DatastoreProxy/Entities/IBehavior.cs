using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A behavior of a door (forced open, unlocked for maintenance, ...) and whether it is on.</summary>
    public interface IBehavior
    {
        BehaviorType Type { get; }

        bool Active { get; set; }

        /// <summary>The behavior's own settings (an area's interlock keeps an XmlSas); null for none.</summary>
        string XmlData { get; set; }
    }
}
