using Lantedor.Sdk.Entities;
using Lantedor.Sdk.Workflows.Utils;
using Lantedor.Synergis.Routables.Actions;
using System.Text.RegularExpressions;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// A class to define a serial connection to a panel.
    /// </summary>
    public class IntrusionPanelSerialConnection : IIntrusionPanelSerialConnection
    {
        #region Properties

        /// <summary>
        /// The type of connection to the panel.
        /// </summary>
        public UnitEndPointType EndPointType => UnitEndPointType.Serial;

        /// <summary>
        /// The port to use for serial connection
        /// </summary>
        /// <example>Can be a serial port on the host computer (COM1), or it can be a serial 
        /// server IP port (192.168.214.20:3101).
        /// </example>
        public string Port { get; set; }

        #endregion

        #region Constructors

        #region IntrusionPanelSerialConnection

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="IntrusionPanelSerialConnection"/> class.
        /// </summary>
        /// <param name="port">The serial port to use for 
        /// <see cref="Role"/> connection.</param>
        public IntrusionPanelSerialConnection(string port)
        {
            // The value is not checked; a bare number, a port name or a host and port are all
            // stored as given and told apart only when formatted.
            Port = port;
        }

        #endregion


        #endregion

        #region Public Methods

        #region ToEndPointDescription

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public string ToEndPointDescription()
        {
            return Regex.IsMatch(Port, "^\\d+$") ? $"COM{Port}" : Port;
        }

        #endregion

        #region ToString

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Uses the same rule as the endpoint description; the two must change together to keep
            // the displayed port consistent.
            return Regex.IsMatch(Port, "^\\d+$") ? $"COM{Port}" : Port;
        }

        #endregion

        #endregion
    }
}
