// Written from its callers in 039 (the door property tab reads the longest held-open time a door's units allow).
namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's business object of a door.</summary>
    public abstract class TBODoor : TBOAccessPointGroup
    {
        /// <summary>The longest time (seconds) the door may be held open before it is said held open too long; 0 for no limit.</summary>
        public abstract uint DoorHeldOpenMaxValue { get; }
    }
}
