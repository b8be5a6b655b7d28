using System.Xml.Linq;
using Lantedor.Sdk;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Provide additional information for the event SettingsChanged.
    /// Provides access to the configuration XML for the intrusion panel
    /// </summary>
    /// <remarks>
    /// This API only applies to <c>IDS</c> v3.0 or greater.
    /// </remarks>
    public sealed class SettingsChangedEventArgs : XmlPayloadEventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the configuration XML of the intrusion panel.
        /// </summary>
        public XElement Configuration
        {
            // Returns the same element the base class holds, so changes a handler makes to this
            // XML are seen by every other handler of the event.
            get => Payload;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Internal, so only this assembly can raise the event with a configuration payload.
        /// </summary>
        internal SettingsChangedEventArgs(XElement payload) : base(payload)
        {
        }

        #endregion
    }
}
