// Written from its callers: the priorities of MapCruncher's tile queue (PriorityQueue).
namespace Lantedor.Platform.Maps.Tiles
{
    public enum QueuePriorities
    {
        Expedite,
        Standard,
        Low
    }
}
