namespace Lantedor.Sentinel.Common.Config.Enumerations
{
    /// <summary>What a reader of a door or an elevator is for (written from 039's device editors).</summary>
    public enum DeviceReaderType
    {
        Unknown,
        Entry,
        Exit,
        Elevator,
        DestinationDispatch,
    }
}
