// Written from its caller, the door credential reader: what the reader tells the operator to do.
namespace Lantedor.Epsilon.ModuleAccessControl.Controls.Credentials
{
    public enum CardReaderStatus
    {
        /// <summary>No door is chosen to read cards at.</summary>
        SelectADoor,

        /// <summary>Waiting for a card at the chosen door.</summary>
        Waiting,

        /// <summary>A card was just read.</summary>
        Enter,
    }
}
