/*
 * Streams recorded video for one input by fetching it from a server in consecutive ten-second
 * windows and returning frames through GetFrame. Three DownloadManager instances fetch windows
 * into a cache directory for this instance. Their completions are put back into download-id order
 * and passed to a FileStreamManager, which raises NearEndReached to request the next window. Each
 * Seek that must start fresh downloads raises a sequence id, so completions and events carrying an
 * older id are ignored. Thread-pool handlers share state with Seek and Close under a lock on the
 * manager list.
 */
namespace GarvoNo.Sdk.Playback
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Threading;

    using Microsoft.Ccr.Core;


    using UnitDriverBase;

    using Convert = System.Convert;

    public class PlaybackController : DebugTraceBase, IPlayback
    {
        #region Constants

        /// <summary>
        /// Cache root named LocalStorage beside the executing assembly; the static constructor
        /// deletes any files left under it when the class is first used.
        /// </summary>
        private static readonly string CachePath;

        /// <summary>
        /// Number of download managers that Init creates, each on its own port.
        /// </summary>
        private const int NbDownloadManager = 3;

        /// <summary>
        /// Target queue length: downloads are restarted while FileStreamManager holds fewer files
        /// than this.
        /// </summary>
        private const int NbMinPendingFile = 4;

        #endregion

        #region Static Fields and Constants

        /// <summary>
        /// Source of m_id, which gives each instance its own cache subdirectory.
        /// </summary>
        private static int m_counter = 1;

        #endregion

        #region Fields

        private readonly List<DownloadManager> m_downloadManagers;

        private readonly FileStreamManager m_fileStreamManager;

        /// <summary>
        /// True from construction, and again after each Seek that starts a new sequence, until the
        /// first in-order file of that sequence has been added and opened.
        /// </summary>
        private bool m_needFileOpen = true;

        /// <summary>
        /// Seek blocks on this until the first file is open; OnDownloadCompleted sets it at that
        /// point, or on an error while that first file is still awaited.
        /// </summary>
        private ManualResetEvent m_seekInProgress = new ManualResetEvent(false);

        private int m_id;

        private string m_localInputCachePath;

        /// <summary>
        /// Set when Seek finds no idle manager; the next completion then starts the download for
        /// the new position.
        /// </summary>
        private bool m_needSeek;

        private DateTime m_originalSeek;

        /// <summary>
        /// Start of the next window to request; StartDownload advances it by ten seconds on each
        /// call.
        /// </summary>
        private DateTime m_nextSeekTime;

        private int m_sequenceId;

        /// <summary>
        /// Id given to the next download started; ids keep increasing across sequences and are
        /// never reset.
        /// </summary>
        private int m_nextDownloadId;

        /// <summary>
        /// Id of the download whose file must be passed on next; completions with later ids wait in
        /// m_outoforderFile.
        /// </summary>
        private int m_waitingDownloadId;

        /// <summary>
        /// Completions that arrived ahead of m_waitingDownloadId, keyed and ordered by download id.
        /// </summary>
        private readonly SortedList<int, DownloadCompleted> m_outoforderFile;

        private readonly DispatcherQueue m_dispatcherQueue;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Files under an existing cache are deleted but its subdirectories are kept; the root is
        /// then created if it is missing.
        /// </summary>
        static PlaybackController()
        {
            var fi = new FileInfo(Assembly.GetExecutingAssembly().Location);
            CachePath = Path.Combine(fi.Directory.FullName, "LocalStorage");
            ClearCache(CachePath);
            Directory.CreateDirectory(CachePath);
        }

        public PlaybackController(DispatcherQueue dispatcherQueue)
        {
            m_dispatcherQueue = dispatcherQueue;

            m_id = m_counter++;
            m_downloadManagers = new List<DownloadManager>();
            m_outoforderFile = new SortedList<int, DownloadCompleted>();
            m_fileStreamManager = new FileStreamManager();
            RegisterDebugCallbacks(m_fileStreamManager);
            m_fileStreamManager.NearEndReached += OnFileStreamingNearEndReached;
        }

        ~PlaybackController()
        {
            Dispose(false);
        }

        #endregion

        #region Public Properties

        public int Fps { get; private set; }

        public string InputName { get; private set; }

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_fileStreamManager != null)
                    {
                        m_fileStreamManager.NearEndReached -= OnFileStreamingNearEndReached;
                        UnregisterDebugCallbacks(m_fileStreamManager);
                        m_fileStreamManager.Dispose();
                    }

                    if (m_downloadManagers != null)
                    {
                        foreach (var manager in m_downloadManagers)
                        {
                            if (manager != null)
                            {
                                UnregisterDebugCallbacks(manager);
                                manager.Dispose();
                            }
                        }
                    }
                }

                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Handles each finished download on a thread-pool thread, one at a time under the
        /// manager-list lock. Files of the current sequence are passed on in download-id order,
        /// then the reporting manager and any idle ones are restarted to keep the queue filled.
        /// </summary>
        private void OnDownloadCompleted(object sender, DownloadCompleted downloadCompleted)
        {
            if (m_isDisposed) return;

            try
            {
                ThreadPool.QueueUserWorkItem(
                    state =>
                    {
                        lock (m_downloadManagers)
                        {
                            // A failed download is left out like a lost one; the downloads below
                            // still go on.
                            if (!downloadCompleted.Succeeded)
                            {
                                FireOnDebugInfo("Playback {2} download failed (input {0} fps {1})", InputName, Fps, m_id);
                            }
                            else if (downloadCompleted.SequenceId == m_sequenceId)
                            {
                                try
                                {
                                    FireOnDebugInfo("Playback {2} download completed (input {0} fps {1})", InputName, Fps, m_id);

                                    // Once four or more completions are held back, the awaited
                                    // download is given up: the new completion joins the buffer
                                    // and the awaited id jumps to the lowest buffered id. For
                                    // example, if 5 is awaited, 6 to 9 are held and 10 arrives,
                                    // then 10 is buffered, 6 is taken and becomes the awaited id,
                                    // and 5 is skipped.
                                    if (m_outoforderFile.Count > NbMinPendingFile - 1 && downloadCompleted.DownloadId >= m_waitingDownloadId)
                                    {
                                        m_outoforderFile.Add(downloadCompleted.DownloadId, downloadCompleted);

                                        downloadCompleted = m_outoforderFile.Values[0];
                                        m_waitingDownloadId = downloadCompleted.DownloadId;
                                        m_outoforderFile.RemoveAt(0);
                                    }

                                    if (downloadCompleted.DownloadId == m_waitingDownloadId)
                                    {
                                        m_fileStreamManager.AddFile(downloadCompleted.File, m_sequenceId);
                                        // The first file of a sequence is opened here, which
                                        // releases a Seek waiting on m_seekInProgress.
                                        if (m_needFileOpen)
                                        {
                                            m_fileStreamManager.Open();
                                            m_needFileOpen = false;
                                            m_seekInProgress.Set();
                                        }

                                        // Buffered files that follow on without a gap are passed
                                        // on as well. Continuing the example, after 6 the ids 7,
                                        // 8, 9 and 10 are flushed, and the awaited id ends at 11.
                                        m_waitingDownloadId++;
                                        var index2Remove = 0;
                                        foreach (var pair in m_outoforderFile)
                                        {
                                            if (pair.Value.DownloadId != m_waitingDownloadId)
                                            {
                                                break;
                                            }

                                            m_fileStreamManager.AddFile(pair.Value.File, pair.Value.SequenceId);
                                            m_waitingDownloadId++;
                                            index2Remove++;
                                        }

                                        for (var i = 0; i < index2Remove; i++)
                                        {
                                            m_outoforderFile.RemoveAt(0);
                                        }
                                    }
                                    else if (downloadCompleted.DownloadId > m_waitingDownloadId)
                                    {
                                        // A completion ahead of the awaited id is held here. One
                                        // with an id below the awaited id matches neither branch,
                                        // and its file is never passed on.
                                        m_outoforderFile.Add(downloadCompleted.DownloadId, downloadCompleted);
                                    }
                                }
                                catch (Exception e)
                                {
                                    FireOnDebugError("Playback {1} Error while downloading.  Details: {0}", e.ToString(), m_id);
                                    if (m_needFileOpen)
                                    {
                                        m_seekInProgress.Set();
                                    }
                                }
                            }
                            else
                            {
                                FireOnDebugInfo("Playback {2} invalid sequence id for download (input {0} fps {1})", InputName, Fps, m_id);
                            }

                            // The manager that just finished is started again, either for a
                            // pending seek or when fewer than NbMinPendingFile files are queued.
                            if (m_needSeek)
                            {
                                StartDownload((DownloadManager)sender, true);
                                m_needSeek = false;
                            }
                            else if (IsNeedDownload())
                            {
                                StartDownload((DownloadManager)sender);

                                // Beyond the restarted manager, up to NbMinPendingFile - 1 -
                                // FileCount idle managers are started; with one file queued that
                                // is 4 - 1 - 1 = 2.
                                var numberDownloadNeeded = NbMinPendingFile - 1 - m_fileStreamManager.FileCount;
                                for (var i = 0; i < numberDownloadNeeded; i++)
                                {
                                    var manager = GetAvailableDownload();
                                    if (manager == null)
                                    {
                                        break;
                                    }

                                    StartDownload(manager);
                                }
                            }
                        }
                    });
            }
            catch (Exception e)
            {
                // A failure to queue the work is rethrown unless the controller has already been
                // disposed.
                if (!m_isDisposed)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Requests one more window, using the first idle manager, when the file being read nears
        /// its end. Events from an earlier sequence are dropped, and so are events that arrive when
        /// no manager is idle.
        /// </summary>
        private void OnFileStreamingNearEndReached(object sender, FileStreamNearEndReached streamNearEndReached)
        {
            if (m_isDisposed) return;

            try
            {
                ThreadPool.QueueUserWorkItem(
                state =>
                    {
                        lock (m_downloadManagers)
                        {
                            if (streamNearEndReached.SequenceId != m_sequenceId)
                            {
                                FireOnDebugInfo("Playback {2} invalid sequence id for file (input {0} fps {1})", InputName, Fps, m_id);
                                return;
                            }

                            DownloadManager availableDownload = GetAvailableDownload();

                            if (availableDownload == null)
                            {
                                FireOnDebugInfo("Playback {2} file near end download not available (input {0} fps {1})", InputName, Fps, m_id);
                                return;
                            }

                            FireOnDebugInfo("Playback {2} file near end (input {0} fps {1})", InputName, Fps, m_id);
                            StartDownload(availableDownload);
                        }
                    });
            }
            catch (Exception e)
            {
                if (!m_isDisposed)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Runs as a CCR iterator. CleanCache runs first because each manager receives its cache
        /// path. Managers use consecutive ports from basePort upward, and each one's Init is
        /// yielded as a task, so managers start one after another and join the list only after
        /// their Init step has run.
        /// </summary>
        public IEnumerator<ITask> Init(string inputName, int fps, string serverAddress, UnitDriverBase.ResponseMsg responseMsg)
        {
            FireOnDebugInfo("Starting playback {3} of input {0} (fps {1}) at {2}", inputName, fps, serverAddress, m_id);

            InputName = inputName;
            Fps = fps;
            CleanCache();

            var basePort = NetworkHelper.GetTcpPort(57000);

            for (var i = 0; i < NbDownloadManager; i++)
            {
                var downloadManager = new DownloadManager(m_localInputCachePath, InputName, Fps, basePort + i, m_dispatcherQueue);
                downloadManager.DownloadCompleted += OnDownloadCompleted;
                RegisterDebugCallbacks(downloadManager);

                yield return new SafeIterativeTask(() => downloadManager.Init(serverAddress, responseMsg));
                m_downloadManagers.Add(downloadManager);
            }
        }

        /// <summary>
        /// Closes every manager and the file stream, then deletes the files in this instance's
        /// cache directory while keeping its directories.
        /// </summary>
        public void Close()
        {
            lock (m_downloadManagers)
            {
                foreach (var manager in m_downloadManagers)
                {
                    manager.Close();
                }

                m_fileStreamManager.Close();
                ClearCache(m_localInputCachePath);
                FireOnDebugInfo("Playback {2} closed (input {0} fps {1})", InputName, Fps, m_id);
            }
        }

        /// <summary>
        /// May block until a further download is added once the queued files run out.
        /// </summary>
        public IVideoFrame GetFrame()
        {
            return m_fileStreamManager.GetFrame();
        }

        public void Play()
        {
        }

        /// <summary>
        /// Tries three approaches in order. A seek within one second of the last one just rewinds.
        /// A position inside the retained files is reached by scanning them. Otherwise every file
        /// is dropped and a new sequence of downloads starts at seekTime.
        /// </summary>
        public void Seek(DateTime seekTime)
        {
            lock (m_downloadManagers)
            {
                TimeSpan diff = (seekTime - m_originalSeek);
                // Duration makes the test work in both directions: after a seek to 10:00:00, a new
                // seek to either 10:00:00.6 or 09:59:59.4 counts as the same position.
                diff = diff.Duration();
                if (diff.TotalSeconds < 1)
                {
                    FireOnDebugInfo("Playback {3} seek {2} same as before (input {0} fps {1})", InputName, Fps, seekTime.ToString("u"), m_id);
                    m_fileStreamManager.Reset();
                    return;
                }

                if (m_fileStreamManager.Seek(seekTime))
                {
                    m_originalSeek = seekTime;
                    FireOnDebugInfo("Playback {3} seek {2} found in file (input {0} fps {1})", InputName, Fps, seekTime.ToString("u"), m_id);
                    return;
                }

                m_fileStreamManager.Close();
                m_outoforderFile.Clear();
                // Raising the sequence id makes completions and near-end events of downloads still
                // in flight be ignored. Awaiting m_nextDownloadId makes the first download started
                // below the first one played.
                m_sequenceId++;
                m_waitingDownloadId = m_nextDownloadId;
                FireOnDebugInfo("Playback {3} seek at {2} (input {0} fps {1})", InputName, Fps, seekTime.ToString("u"), m_id);
                m_originalSeek = seekTime;
                m_nextSeekTime = seekTime;

                m_seekInProgress.Reset();

                m_needFileOpen = true;

                var availableDownload = GetAvailableDownload();
                if (availableDownload != null)
                {
                    // Every idle manager is started, 100 ms apart, each on the next ten-second
                    // window from seekTime onward.
                    while (availableDownload != null)
                    {
                        StartDownload(availableDownload);
                        Thread.Sleep(100);
                        availableDownload = GetAvailableDownload();
                    }
                }
                else
                {
                    m_needSeek = true;
                }
            }

            // Wait until the file is opened before allowing seek response
            m_seekInProgress.WaitOne();
        }

        /// <summary>
        /// Only the file stream is closed; the download managers are not touched here.
        /// </summary>
        public void Stop()
        {
            m_fileStreamManager.Close();
        }

        /// <summary>
        /// Deletes files through every subdirectory but leaves all the directories in place.
        /// </summary>
        private static void CleanDirectory(DirectoryInfo directory)
        {
            foreach (var subDir in directory.GetDirectories())
            {
                CleanDirectory(subDir);
            }

            foreach (var fileInfo in directory.GetFiles())
            {
                fileInfo.Delete();
            }
        }

        private static void ClearCache(string path)
        {
            if (Directory.Exists(path))
            {
                CleanDirectory(new DirectoryInfo(path));
            }
        }

        /// <summary>
        /// Sets up the disk cache directory of the input.
        /// </summary>
        private void CleanCache()
        {
            // Including m_id gives instances with the same input and frame rate separate
            // directories; InputName and Fps must already be set, as Init does before calling
            // this.
            m_localInputCachePath = Path.Combine(CachePath, InputName, Convert.ToString(Fps), m_id.ToString());

            if (!Directory.Exists(m_localInputCachePath))
            {
                Directory.CreateDirectory(m_localInputCachePath);
            }
        }

        /// <summary>
        /// Gets a download manager that has not started downloading.
        /// </summary>
        /// <returns>
        /// An available download manager, or null if none is available.
        /// </returns>
        private DownloadManager GetAvailableDownload()
        {
            DownloadManager result = null;
            // Managers are checked in list order, so the earliest created idle manager is
            // returned.
            foreach (var manager in m_downloadManagers)
            {
                if (!manager.DownloadStarted)
                {
                    result = manager;
                    break;
                }
            }

            return result;
        }

        private bool IsNeedDownload()
        {
            return m_needSeek || (m_fileStreamManager.FileCount < NbMinPendingFile);
        }

        /// <summary>
        /// Each call requests the ten-second window starting at m_nextSeekTime, then moves that
        /// point to the window's end so the next call continues from there; both values of forSeek
        /// give ten seconds. The download is tagged with the current sequence id and a new download
        /// id.
        /// </summary>
        private void StartDownload(DownloadManager manager, bool forSeek = false)
        {
            var originalSeek = m_nextSeekTime;

            var endSearch = originalSeek.AddSeconds(forSeek ? 10 : 10);
            m_nextSeekTime = endSearch;

            manager.Setup(originalSeek, endSearch, m_sequenceId, m_nextDownloadId++);
        }
        #endregion
    }
}
