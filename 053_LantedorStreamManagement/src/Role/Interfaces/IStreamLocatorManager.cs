using System;

namespace Lantedor.StreamManagement.Role.Interfaces
{
    /// <summary>
    /// Provides an interface to manage stream locator server.
    /// </summary>
    public interface IStreamLocatorManager : IDisposable
    {
        /// <summary>
        /// Start Stream Locator
        /// </summary>
        /// <param name="rtspPort">RTSP port to use to listen to stream consumer</param>
        /// <param name="secure">True if server must use secure communication, false if not</param>
        void Start(int rtspPort, bool secure);

        /// <summary>
        /// Stop Stream Locator
        /// </summary>
        void Stop();
    }
}
