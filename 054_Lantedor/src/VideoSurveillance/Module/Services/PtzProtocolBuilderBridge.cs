using System;
using System.Runtime.InteropServices;
using PTZProtocolLib;
using Lantedor.ServiceModel.Publishing;
using Lantedor.VideoSurveillance.Interfaces.Services;

namespace Lantedor.VideoSurveillance.Module.Services
{
    /// <summary>
    /// This class is used for accessing the PTZProtocolBuilder native dll interfaces.
    /// Various protocol-related methods are defined in this class.
    /// </summary>
    /// <exclude />
    public class PtzProtocolBuilderBridge : LantedorService, IPtzProtocolBuilderBridge
    {
        /// <summary>
        /// Gets a string containing all supported commands.
        /// </summary>
        /// <param name="legacyId">Protocol identification code</param>
        /// <returns>String containing all supported commands</returns>
        public string GetSupportedCommandsEx(int legacyId)
        {
            // If the component reports nothing, the caller gets an empty string rather than null.
            var supportedCommands = string.Empty;
            // A new COM object is created on every call, looked up by its class ID.
            var builder = (PTZProtocolBuilder)Activator.CreateInstance(
                Marshal.GetTypeFromCLSID(new Guid("55E5B4B7-7B49-4AB1-8322-722A857BA038")));

            // The ID is cast straight to the protocol enum, so values outside the enum pass
            // through unchecked.
            builder?.GetSupportedCommandsEx((tagPTZProtocolId) legacyId, out supportedCommands);

            return supportedCommands;
        }
    }
}
