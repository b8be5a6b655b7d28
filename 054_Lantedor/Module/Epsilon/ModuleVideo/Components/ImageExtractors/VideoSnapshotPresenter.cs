// Written from its subclass in 054: takes a snapshot of a source and keeps it.
using System;

namespace Lantedor.Epsilon.ModuleVideo.Components.ImageExtractors
{
    public abstract class VideoSnapshotPresenter : IDisposable
    {
        public virtual void Dispose()
        {
        }

        /// <summary>Keeps the snapshot taken.</summary>
        public virtual void OnKeepSnapshot()
        {
        }

        /// <summary>Takes a snapshot of the source.</summary>
        public virtual void OnTakeSnapshot()
        {
        }
    }
}
