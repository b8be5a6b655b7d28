namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Defines the intrusion detection hardware's physical output connectors which provide the intrusion panel with an open/closed voltage to enable mechanical relays.
    /// </summary>
    public interface IOutput
    {
        /// <summary>
        /// Unique Id of the output.
        /// </summary>
        string UniqueId { get; }

        /// <summary>
        /// Gets or sets the active state of the connector.
        /// </summary>
        OutputState ActiveState { get; set; }
    }
}
