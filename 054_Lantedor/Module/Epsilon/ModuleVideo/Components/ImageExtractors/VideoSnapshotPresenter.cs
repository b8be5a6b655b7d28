// Written from its subclass in 054: takes a snapshot of a source and keeps it. The view binds the source picker
// (VideoSourceBrowser), the live source (VideoSource), the snapshot and whether one can be taken now.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Lantedor.Epsilon.ModuleVideo.Components.ImageExtractors
{
    public abstract class VideoSnapshotPresenter : IDisposable, INotifyPropertyChanged
    {
        private BitmapSource m_snapshot;
        private bool m_canTakeSnapshot;
        private bool m_isTakeSnapshotSupported;
        private FrameworkElement m_videoSourceBrowser;
        private FrameworkElement m_videoSource;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The snapshot taken; null until one is, and after it is discarded.</summary>
        public BitmapSource Snapshot
        {
            get { return m_snapshot; }
            protected set { Set(ref m_snapshot, value); }
        }

        /// <summary>True when a snapshot can be taken now (the source shows).</summary>
        public bool CanTakeSnapshot
        {
            get { return m_canTakeSnapshot; }
            protected set { Set(ref m_canTakeSnapshot, value); }
        }

        /// <summary>True when the presenter takes snapshots at all.</summary>
        public bool IsTakeSnapshotSupported
        {
            get { return m_isTakeSnapshotSupported; }
            protected set { Set(ref m_isTakeSnapshotSupported, value); }
        }

        /// <summary>The control the user picks the source with.</summary>
        public FrameworkElement VideoSourceBrowser
        {
            get { return m_videoSourceBrowser; }
            protected set { Set(ref m_videoSourceBrowser, value); }
        }

        /// <summary>The control that shows the source.</summary>
        public FrameworkElement VideoSource
        {
            get { return m_videoSource; }
            protected set { Set(ref m_videoSource, value); }
        }

        public virtual void Dispose()
        {
        }

        /// <summary>Keeps the snapshot taken.</summary>
        public virtual void OnKeepSnapshot()
        {
        }

        /// <summary>Takes a snapshot of the source (the subclass sets Snapshot).</summary>
        public virtual void OnTakeSnapshot()
        {
        }

        /// <summary>Drops the snapshot taken.</summary>
        public virtual void OnDiscardSnapshot()
        {
            Snapshot = null;
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
