using System;
using System.Net;
using System.Xml.Linq;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Allows designer to discover alarm panels over the network and send them to Lantedor Security Center via a notification.
    /// </summary>
    public abstract class ExtensionDiscovery : IExtensionDiscovery
    {
        /// <summary>
        /// An event raised when a new alarm panel is discovered.
        /// </summary>
        public event EventHandler<AlarmPanelDiscoveredEventArgs> AlarmPanelDiscovered;

        /// <summary>
        /// Flag indicating whether or not the object has been disposed of.
        /// </summary>
        protected bool Disposed { get; private set; }

        /// <inheritdoc />
        public void Dispose()
        {
            // The guard makes repeated Dispose calls no-ops. Disposed is set only after
            // Dispose(true) returns, so an exception there leaves the object undisposed and
            // retryable.
            if (!Disposed)
            {
                this.Dispose(true);
                // Stops the finalizer from running a second, unmanaged-only cleanup after an
                // explicit dispose.
                GC.SuppressFinalize(this);
                Disposed = true;
            }
        }

        /// <summary>
        /// Disposes of the object.
        /// </summary>
        /// <param name="disposing">Determines whether the object is being disposed or finalized.</param>
        public virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Safety mechanism in case Dispose is not explicitly called in Driver.cs and finalizer is called.
        /// </summary>
        ~ExtensionDiscovery()
        {
            // Runs only when Dispose was never called. Passing false tells overrides not to touch
            // other managed objects, which may already be finalized.
            if (!Disposed)
            {
                this.Dispose(false);
                Disposed = true;
            }
        }

        /// <summary>
        /// Method used to raise the AlarmPanelDiscovered event.
        /// </summary>
        /// <param name="e">The event arguments for the AlarmPanelDiscovered event.</param>
        protected void OnAlarmPanelDiscovered(AlarmPanelDiscoveredEventArgs e)
        {
            // Null-conditional so raising with no subscribers does nothing. The delegate is read
            // once, avoiding a race with unsubscription.
            AlarmPanelDiscovered?.Invoke(this, e);
        }

        /// <summary>
        /// Broadcasts the discovery request. Does nothing unless overridden by the driver's discovery class.
        /// </summary>
        public virtual void BroadcastDiscovery()
        {
        }

        /// <summary>
        /// Method used to set the protocol broadcast's XML.
        /// </summary>
        /// <param name="configuration">The Designer's configuration</param>
        /// <param name="boundIPAddress">The broadcast address for Discovery Packets</param>
        public abstract void SetExtensionXml(XElement configuration, IPAddress boundIPAddress);
    }
}
