using Lantedor.Sdk.Intrusion;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Defines event arguments passed to an InputUpdated event.
    /// </summary>
    public sealed class InputUpdatedEventArgs : DdkEventArgs
    {
        /// <summary>
        /// Source and destination area ids describe the input's move between areas; all three are
        /// only settable internally.
        /// </summary>
        public string InputUniqueId { get; internal set; }
        public string SourceAreaUniqueId { get; internal set; }
        public string DestinationAreaUniqueId { get; internal set; }
    }
}
