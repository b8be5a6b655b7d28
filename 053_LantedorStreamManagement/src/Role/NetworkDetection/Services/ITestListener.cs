using System;
using Lantedor.ServiceModel.ServiceInterfaces;

namespace Lantedor.StreamManagement.Role.NetworkDetection.Services
{
    /// <summary>
    /// Provides an interface to listen to network test
    /// </summary>
    public interface ITestListener : INetworkDetectionService
    {
        /// <summary>
        /// Occurs when a network test has finished
        /// </summary>
        event EventHandler<NetworkTestEventArg> OnResult;
    }
}
