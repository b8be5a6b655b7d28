// The archiver's overlay stream provider (missing from the first commit; written from the
// agent's calls): it passes on the encryption rollover counters of the overlay streams it reads.
using System;
using Lantedor.VideoSurveillance.UnitControl.UnitControlAgentProxy;

namespace Lantedor.Archiver.Overlay
{
    public sealed class OverlayStreamProvider : IDisposable
    {
        public event EventHandler<EncryptionKeyRocEventArgs> RocUpdated;

        /// <summary>An overlay stream of the encoder rolled its counter over.</summary>
        public void OnRocReceived(Guid encoderId, uint roc)
        {
            RocUpdated?.Invoke(this, new EncryptionKeyRocEventArgs(encoderId, roc));
        }

        public void Dispose()
        {
            RocUpdated = null;
        }
    }
}
