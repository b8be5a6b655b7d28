// Written from its callers in 054 (the tile controls' quick archives popup, the camera widgets' quick browser): a
// camera's recorded stretches of one day, to pick one to play. Querying the archivers and drawing the list is the
// video controls library's, which the checkout does not hold: the camera, day and archive source are kept, a
// refresh is stamped, and a pick is reported to the subscribers.
using System;

namespace Lantedor.VideoSurveillance.Windows.Controls.Archives
{
    public partial class SimpleQuickArchiveBrowser : System.Windows.Controls.UserControl, IDisposable
    {
        private Guid m_camera;

        public event EventHandler<QuickArchiveBrowserSelectionChangedEventArgs> SelectionChanged;

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>The camera whose archives are listed; setting another one lists its archives.</summary>
        public Guid Camera
        {
            get { return m_camera; }
            set
            {
                m_camera = value;
                Refresh();
            }
        }

        /// <summary>The role whose archives are listed; Guid.Empty for any.</summary>
        public Guid ArchiveSource { get; set; }

        /// <summary>The day whose archives are listed.</summary>
        public DateTime SelectedDate { get; set; } = DateTime.Today;

        /// <summary>When the archives were last listed (UTC); DateTime.MinValue before the first time.</summary>
        public DateTime LastRefreshTime { get; private set; }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>Lists the camera's archives of the selected day again.</summary>
        public void Refresh()
        {
            LastRefreshTime = DateTime.UtcNow;
        }

        /// <summary>Reports the archive picked and the time picked in it.</summary>
        protected void OnSelectionChanged(ArchiveData archive, DateTime seekTime)
        {
            SelectionChanged?.Invoke(this, new QuickArchiveBrowserSelectionChangedEventArgs(archive, seekTime));
        }

        public void Dispose()
        {
            SelectionChanged = null;
            Workspace = null;
        }
    }
}
