/*
 * Remembers whether a capacity event was raised and for which vehicle count, so a caller can tell
 * whether one was already raised for a given capacity.
 */
#region Using Directives


#endregion

namespace Lantedor.ParkingManagement.Helper
{
    public class CapacityEventHistory
    {
        private bool m_hasRaisedEvent;
        private uint m_lastEventCapacity;

        public bool HasRaiseEvent(uint capacity)
        {
            // After SetHasRaisedEvent(true, 50), HasRaiseEvent(50) returns true and
            // HasRaiseEvent(49) returns false.
            return m_hasRaisedEvent && capacity == m_lastEventCapacity;
        }

        public void ResetHasRaisedEvent()
        {
            m_hasRaisedEvent = false;
        }

        public void SetHasRaisedEvent(bool hasRaisedEvent, uint lastEventCapacity)
        {
            m_hasRaisedEvent = hasRaisedEvent;
            m_lastEventCapacity = lastEventCapacity;
        }

        public override string ToString()
        {
            return $"HasRaisedCapacityThreshold: {m_hasRaisedEvent} for {m_lastEventCapacity} vehicles";
        }
    }
}
