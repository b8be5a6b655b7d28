using System.Xml.Linq;
using Lantedor.Sdk;


namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Additional information for event CustomAction.
    /// </summary>
    /// <remarks>
    /// This API only applies to <c>IDS</c> v3.0 or greater.
    /// </remarks>
    public sealed class CustomActionEventArgs : XmlPayloadEventArgs
    {
        #region Properties

        /// <summary>
        /// Configuration XML for the configured action, with the parameters
        /// </summary>
        public XElement ActionPayload
        {
            // This is the base payload under a clearer name; any edit to the returned element
            // affects the shared instance.
            get => Payload;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Internal construction keeps custom action events originating from this assembly only.
        /// </summary>
        internal CustomActionEventArgs(XElement payload) : base(payload)
        {
        }
        #endregion
    }

}
