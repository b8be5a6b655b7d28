using Lantedor.Sdk;
using Lantedor.Sdk.Workflows.Utils;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// A class to define an undefined connection to a panel.
    /// </summary>
    public class IntrusionPanelNonConnection : IIntrusionPanelConnection
    {
        #region Properties

        /// <summary>
        /// The type of connection to the panel.
        /// </summary>
        public UnitEndPointType EndPointType => UnitEndPointType.None;

        #endregion

        #region Public Methods

        #region ToEndPointDescription
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that reprents the current object</returns>
        public string ToEndPointDescription()
        {
            // A fixed text is returned because this connection has no address or port to describe.
            return "Undefined connection";
        }

        #endregion

        #region ToString

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Kept identical to the endpoint description so both views of an undefined connection
            // read the same.
            return "Undefined connection";
        }

        #endregion

        #endregion
    }
}
