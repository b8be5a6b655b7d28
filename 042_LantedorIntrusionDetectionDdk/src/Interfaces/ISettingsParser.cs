namespace Lantedor.IntrusionDetection.Ddk.Interfaces
{
    /// <summary>
    /// To parse settings in a generic way.
    /// </summary>
    public interface ISettingsParser
    {
        /// <summary>
        /// Gets the <see cref="IIntrusionPanelConnection"/> from a settings string.
        /// </summary>
        IIntrusionPanelConnection GetConnection(string settings);
    }
}
