using Lantedor.Sdk.Workflows.Utils;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// A class to define a connection to a panel, by IP address and TCP port.
    /// </summary>
    public class IntrusionPanelIPConnection: IIntrusionPanelIPConnection
    {
        #region Properties

        /// <summary>
        /// The type of connection to the panel.
        /// </summary>
        public UnitEndPointType EndPointType => UnitEndPointType.SIA_IP;

        /// <summary>
        /// The IP address of the panel
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// The TCP port to use for the active SIA IP connection
        /// </summary>
        public string Port { get; set; }

        #endregion

        #region Constructors

        #region IntrusionPanelIPConnection

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="IntrusionPanelIPConnection"/> class.
        /// </summary>
        /// <param name="ip">IP to use for connection</param>
        /// <param name="port">Port to use for connection</param>
        public IntrusionPanelIPConnection(string ip, string port)
        {
            // Both values are kept as strings with no parsing, so an invalid address or a
            // non-numeric port is accepted here and only fails when something uses it.
            IP = ip;
            Port = port;
        }

        #endregion


        #endregion

        /// <summary>
        /// Gives only the address, without the port, unlike ToString, which adds the port after a
        /// colon.
        /// </summary>
        public string ToEndPointDescription()
        {
            return IP;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        /// <example>IP:Port</example>
        public override string ToString()
        {
            return $"{IP}:{Port}";
        }
    }
}
