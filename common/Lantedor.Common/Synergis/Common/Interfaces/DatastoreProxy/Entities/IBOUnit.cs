namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A unit entity of the directory (a panel, a controller): what any unit page reads of it.</summary>
    public interface IBOUnit : IBOEntity
    {
        bool Running { get; }
        string Manufacturer { get; }
        string Model { get; }

        /// <summary>Asks the unit's role to restart the unit.</summary>
        void Reboot();
    }
}
