namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Enumerates possible state of the component.
    /// </summary>
    public enum MediaRouterComponentState
    {
        /// <summary>
        /// Components is stopped
        /// </summary>
        Stopped,

        /// <summary>
        /// Component is running but is in a warning state.
        /// </summary>
        Warning,

        /// <summary>
        /// Component is running and is in a nominal state.
        /// </summary>
        Running,
    }
}
