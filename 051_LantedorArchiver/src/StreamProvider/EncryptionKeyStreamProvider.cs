// The archiver's encryption key stream provider (missing from the first commit; written from
// the agent's calls): it tells the agent when an encoder's master key or the encrypted
// collections change.
using System;
using System.Collections.Generic;

namespace Lantedor.Archiver.Encryption
{
    public sealed class EncryptionKeyStreamProvider : IDisposable
    {
        private readonly Dictionary<Guid, byte[]> m_masterKeys = new Dictionary<Guid, byte[]>();

        public event EventHandler<Lantedor.EventArgs<Guid>> EncryptionMasterKeyUpdated;
        public event EventHandler<Lantedor.EventArgs<List<Guid>>> EncryptionCollectionUpdated;

        /// <summary>Keeps the encoder's new master key; the agent is told when it differs from the one kept.</summary>
        public void SetMasterKey(Guid encoderId, byte[] key)
        {
            lock (m_masterKeys)
            {
                byte[] previous;
                if (m_masterKeys.TryGetValue(encoderId, out previous) && previous != null && key != null
                    && System.Linq.Enumerable.SequenceEqual(previous, key))
                    return;
                m_masterKeys[encoderId] = key;
            }
            EncryptionMasterKeyUpdated?.Invoke(this, new Lantedor.EventArgs<Guid>(encoderId));
        }

        public void SetEncryptedCollections(List<Guid> collections)
        {
            EncryptionCollectionUpdated?.Invoke(this, new Lantedor.EventArgs<List<Guid>>(collections ?? new List<Guid>()));
        }

        public void Dispose()
        {
            EncryptionMasterKeyUpdated = null;
            EncryptionCollectionUpdated = null;
        }
    }
}
