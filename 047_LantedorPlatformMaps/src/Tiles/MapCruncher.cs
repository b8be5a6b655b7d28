namespace Lantedor.Platform.Maps.Tiles {
    using System;
    using System.Collections.Generic;

    using System.ComponentModel;
    using System.Diagnostics;
    using GMap.NET;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Xml;
    using System.Xml.Serialization;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.Interfaces;
    using Lantedor.Platform.Maps.Helpers;
    using Lantedor.Windows.Utilities;
    using System.Threading.Tasks;

    /// <summary>
    /// Runs a crunch operation on a document's tiles. Offers ways to track the progress
    /// of the crunch, and to cancel it when necessary.
    /// </summary>
    public sealed class MapCruncher : IDisposable {
        #region Fields.
        /// <summary>
        /// Started on the first Start call and never reset, so the time counts from the first
        /// crunch started by this instance.
        /// </summary>
        private readonly Stopwatch m_lastProgressWatch = new Stopwatch();
        private readonly Stopwatch m_processingTimeStopWatch = new Stopwatch();
        private readonly PriorityQueue<CruncherTask> m_crunchQueue = new PriorityQueue<CruncherTask>();


        /// <summary>
        /// Seconds after which ProgressChanged is raised again even when the whole-number
        /// percentage has not moved.
        /// </summary>
        private const int ProgressChangeThreshold = 30;

        /// <summary>
        /// Instance logger
        /// </summary>
        private readonly ILogger m_logger;

        /// <summary>
        /// Status file name
        /// </summary>
        public const string StatusFileName = "status.xml";

        /// <summary>
        /// Crop box
        /// </summary>
        private Thickness m_cropBox;

        /// <summary>
        /// Full image used for brush
        /// </summary>
        private BitmapSource m_fullImage;

        /// <summary>
        /// Image DPI
        /// </summary>
        private int m_dpi = 512;

        /// <summary>
        /// Flag indicating if the instance has been disposed.
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// Last progress value
        /// </summary>
        private int m_lastProgress;

        /// <summary>
        /// Map id
        /// </summary>
        private Guid m_mapId;

        /// <summary>
        /// Map version
        /// </summary>
        private Guid m_version;

        /// <summary>
        /// Max zoom level allowed
        /// </summary>
        private int m_maxZoomLevel;

        /// <summary>
        /// Number of images processed so far
        /// </summary>
        private int m_processedImagesCount;

        /// <summary>
        /// Document provider
        /// </summary>
        private IMapBackgroundProvider m_provider;

        /// <summary>
        /// Map rotation
        /// </summary>
        private double m_rotation;

        /// <summary>
        /// Flag indicating if thumbnail should be saved
        /// </summary>
        private bool m_saveThumbnail;

        /// <summary>
        /// Task scheduler to use when multi tasking
        /// </summary>
        private TaskScheduler m_taskScheduler;

        /// <summary>
        /// Cancellation token used to stop the crunch process
        /// </summary>
        private CancellationTokenSource m_cancellationToken;

        /// <summary>
        /// Abstract class to write tiles
        /// </summary>
        private ITilesStorage m_storage;

        /// <summary>
        /// Time remaining before crunch is completed.
        /// </summary>
        private TimeSpan m_remainingTime = TimeSpan.Zero;

        /// <summary>
        /// Number of tiles that will be crunched.
        /// </summary>
        private int m_totalImageCount;
        #endregion

        #region Properties.
        /// <summary>
        /// Gets the id of the map that will be crunched.
        /// </summary>
        public Guid MapId {
            get {
                return m_mapId;
            }
        }

        /// <summary>
        /// Number of tiles crunched so far
        /// </summary>
        public int ProcessedImagesCount {
            get {
                return m_processedImagesCount;
            }
        }

        /// <summary>
        /// Gets the remaining time of the crunching operation.
        /// </summary>
        public TimeSpan RemainingTime {
            get { return m_remainingTime; }
        }

        /// <summary>
        /// Gets the source image used for the tiles.
        /// </summary>
        public BitmapSource Thumbnail {
            get { return m_fullImage; }
        }

        /// <summary>
        /// Gets the number of tiles to crunch.
        /// </summary>
        public int TotalImageCount {
            get { return m_totalImageCount; }
        }
        #endregion

        #region Events.
        /// <summary>
        /// Notifies that the crunch is completed.
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// Notifies that the current progress value has changed.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Notifies that the crunch has started.
        /// </summary>
        public event EventHandler Started;
        #endregion

        #region Constructor & Destructor.
        /// <summary>
        /// Initializes a new instance of the <see cref="MapCruncher"/> class.
        /// </summary>
        public MapCruncher() {
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            m_logger.TraceInformation("Creating MapCruncher.");
        }

        /// <summary>
        /// Disposes the current instance of <see cref="MapCruncher"/>.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases resources before the current instance of <see cref="MapCruncher"/>
        /// is reclaimed by garbage collection.
        /// </summary>
        ~MapCruncher() {
            Dispose(false);
        }

        /// <summary>
        /// Releases resources used by the current instance of <see cref="MapCruncher"/>.
        /// </summary>
        /// <param name="disposing">
        /// <value>True</value> if the call comes directly from the <see cref="Dispose()"/> 
        /// method, <value>False</value> if the finalizer is reclaiming the object.
        /// </param>
        private void Dispose(bool disposing)
        {
            // The guard makes a second call do nothing. Stop runs on both the Dispose and the
            // finalizer path.
            if (!m_isDisposed)
            {
                Stop();
                m_provider = null;
                m_isDisposed = true;
                if (m_logger != null)
                {
                    m_logger.Dispose();
                }
            }
        }
        #endregion

        #region Protected.
        /// <summary>
        /// Raises the Completed event.
        /// </summary>
        private void OnCompleted() {
            // Runs on the crunch task's thread, or synchronously inside Start when the map was
            // already crunched.
            m_logger.TraceInformation("MapCruncher: crunch completed");
            m_processingTimeStopWatch.Stop();
            m_remainingTime = TimeSpan.Zero;
            if (Completed != null) {
                Completed(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the ProgressChanged event.
        /// </summary>
        private void OnProgressChanged() {
            // Extrapolates linearly from the average time per item so far. Example: 84 total, 21
            // done in 10 s gives 63 / 21 * 10 = 30 s. ExecuteQueue increments the count before
            // calling, so it is at least 1 here.
            m_remainingTime = new TimeSpan((long)(((double)(m_totalImageCount - m_processedImagesCount) / (double)m_processedImagesCount) * m_processingTimeStopWatch.Elapsed.Ticks));

            // Truncated to a whole percent, e.g. 21 of 84 gives 25.
            int progress = (int)((double)m_processedImagesCount / (double)m_totalImageCount * 100);
            // Raised when the percentage changes, or after ProgressChangeThreshold seconds without
            // a change, so listeners still get the latest remaining time.
            if (progress != m_lastProgress || m_lastProgressWatch.Elapsed.TotalSeconds > ProgressChangeThreshold) {
                if (ProgressChanged != null) {
                    ProgressChanged(this, new ProgressChangedEventArgs(progress, null));
                }
                m_logger.TracePerformance("MapCrunch progress: " + progress);
                m_lastProgress = progress;
                m_lastProgressWatch.Restart();
            }
        }

        /// <summary>
        /// Raises the Started event.
        /// </summary>
        private void OnStarted() {
            m_logger.TraceInformation("MapCruncher: crunch started");
            // Start rather than Restart, so the timer keeps running from its first start.
            m_lastProgressWatch.Start();
            if (Started != null) {
                Started(this, System.EventArgs.Empty);
            }
        }
        #endregion

        #region Public.
        /// <summary>
        /// Calculates the resolution of the map
        /// </summary>
        /// <param name="level">Current zoom level</param>
        /// <param name="resolutionBase">Based resolution</param>
        /// <returns>The map resolution</returns>
        public Point CalculateRenderingResolution(int level, Point resolutionBase) {
            // The longer side spans all 2^level tiles of 256 px, and the shorter side is scaled by
            // its base ratio. Example: level 2 with base (1, 0.5) gives 1024 x 512.
            Point realRes = new Point();
            realRes.X = (int)Math.Round(256 * resolutionBase.X * Math.Pow(2, level));

            realRes.Y = (int)Math.Round(256 * resolutionBase.Y * Math.Pow(2, level));

            m_logger.TracePerformance("CalculateRenderingResolution: rendering resolution is {0}x{1}", realRes.X, realRes.Y);
            return realRes;
        }

        /// <summary>
        /// Calculates squaring offset
        /// </summary>
        /// <param name="level">Current zoom level</param>
        /// <param name="squaringBase">base squaring offset</param>
        /// <returns>The map squaring offset</returns>
        public Point CalculateRenderingSquaringOffset(int level, Point squaringBase) {
            Point realOffset = new Point();
            // Truncated rather than rounded. Example: a base Y of 64 at level 2 gives 256, which
            // centres a 512-high image in a 1024 grid.
            realOffset.X = (int)(squaringBase.X * Math.Pow(2, level));
            realOffset.Y = (int)(squaringBase.Y * Math.Pow(2, level));

            m_logger.TracePerformance("CalculateRenderingSquaringOffset: rendering squaring offset is {0}x{1}", realOffset.X, realOffset.Y);
            return realOffset;
        }

        /// <summary>
        /// Each side as a ratio of the longer side, so the longer side is 1. Example: 2000x1000
        /// gives (1, 0.5). A square, or both sides zero, gives (1, 1).
        /// </summary>
        public Point CalculateResolutionBaseCoordinates(double width, double height) {
            Point resBase = new Point(1, 1);

            if (width > height) {
                resBase.Y = height / width;
            }
            else if (width < height) {
                resBase.X = width / height;
            }

            m_logger.TracePerformance("CalculateResolutionBaseCoordinates: resolution base is {0}x{1}", resBase.X, resBase.Y);
            return resBase;
        }

        /// <summary>
        /// Offset in level-0 tile pixels that centres the shorter side. Example: 2000x1000 gives Y
        /// = 0.5 * 1000 * 256 / 2000 = 64, and X stays 0.
        /// </summary>
        public Point CalculateSquaringBaseCoordinates(double width, double height) {
            Point offsetBase = new Point(0, 0);

            if (width > height) {
                offsetBase.Y = 0.5 * (width - height) * 256 / width;
            }
            else if (width < height) {
                offsetBase.X = 0.5 * (height - width) * 256 / height;
            }

            m_logger.TracePerformance("CalculateSquaringBaseCoordinates: squaring base is {0}x{1}", offsetBase.X, offsetBase.Y);
            return offsetBase;
        }

        /// <summary>
        /// Checks if all tiles were previously crunched.
        /// </summary>
        public bool CheckAllTilesLoaded() {
            // No status record means nothing counts as crunched. Only exact equality with
            // m_maxZoomLevel returns true.
            bool value = false;
            m_logger.TraceInformation("Checking if all tiles are loaded.");
            MapStatusXml status = MapsHelper.GetMapStatus(m_storage, m_mapId);
            if (status != null) {
                m_logger.TraceInformation("MapStatus indicates level completed {0}", status.LevelCompleted);
                value = status.LevelCompleted == m_maxZoomLevel;
            }
            return value;
        }

        /// <summary>
        /// Gets the total number of tiles to crunch.
        /// </summary>
        /// <param name="maxZoomLevel">Maximum zoom level crunched.</param>
        public int GetImageCount(int maxZoomLevel) {
            double count = 0;
            // Sums 4^i over levels 1..maxZoomLevel; level 0 is not counted. Example: max 3 gives 4
            // + 16 + 64 = 84. Below 1 the result is 0. The sum fits an int up to level 15.
            for (int i = 1; i < maxZoomLevel + 1; i++) {
                count += Math.Pow(2, 2 * i);
            }
            m_logger.TracePerformance("GetImageCount: zoom lever={0} --> Count={1}", maxZoomLevel, count);
            return (int)count;
        }

        /// <summary>
        /// Cruncher initializer.
        /// </summary>
        public void Initialize(BitmapSource fullImage, ITilesStorage storage, Guid mapId, Guid version, int maxZoomLevel, Thickness cropBox, int dpi, double rotation, bool saveThumbnail) {
            m_fullImage = fullImage;
            
            // The shared initializer must run first, because CropImage and RotateImage read the
            // crop box and rotation it stores. Cropping comes before rotating, so the crop
            // fractions refer to the unrotated image.
            Initialize(storage, null, mapId, version, maxZoomLevel, cropBox, dpi, rotation, saveThumbnail);

            CropImage();
            RotateImage();
        }

        /// <summary>
        /// Cruncher initializer.
        /// </summary>
        /// <param name="provider">The document provider</param>
        public void Initialize(IMapBackgroundProvider provider, ITilesStorage storage, TaskScheduler taskScheduler, Guid mapId, Guid version, string fileKey, int maxZoomLevel, Thickness cropBox, int dpi, double rotation, bool saveThumbnail) {
            m_provider = provider;
            Initialize(storage, taskScheduler, mapId, version, maxZoomLevel, cropBox, dpi, rotation, saveThumbnail);

            // A missing file is only logged, not thrown.
            string filePath = storage.GetFileAccess(fileKey);
            if (File.Exists(filePath))
            {
                // Calling Begin and End back to back makes the load block the calling thread.
                var async = provider.BeginLoadFile(filePath, null, null);
                provider.EndLoadFile(async);
            }
            else
            {
                m_logger.TraceError("MapCruncher: Initialize filepath doesn't exist ({0})", filePath);
            }
        }

        public void SaveThumbnail() {
            m_logger.TraceInformation("Saving Thumbnail");
            if (m_fullImage != null) {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(m_fullImage));

                try {
                    // Stored beside the tiles, under the map id in its 32-digit "N" form. Only
                    // IOException is caught here.
                    String thumbnailFilePath = Path.Combine(m_mapId.ToString("N"), "thumbnail.png");
                    using (Stream stream = m_storage.GetStream(thumbnailFilePath, FileAccess.Write)) {
                        encoder.Save(stream);
                    }
                }
                catch (IOException e) {
                    m_logger.TraceError(e);
                }
            }
        }

        public Task<bool> Start(bool force = false) {
            m_logger.TraceInformation("Starting");

            // Even with force, RenderLevel still skips levels the status marks as done, and
            // GenerateTileAction skips tiles that already exist.
            if (!force && CheckAllTilesLoaded())
            {
                m_logger.TraceInformation("MapCruncher: Map already crunched");
                // Both events are raised synchronously, so listeners see the same
                // Started/Completed pair as after a real crunch.
                OnStarted();
                OnCompleted();
                return Task.FromResult(true);
            }

            m_logger.TraceInformation("Not all tiles are available.");

            if (m_fullImage == null && m_provider != null)
            {
                // Only page 1 is rendered, at m_dpi. Crop and rotation are applied here because no
                // image was supplied; an image passed to Initialize has already been cropped and
                // rotated.
                var async = m_provider.BeginGenerateImage(new DocumentPage(1), m_dpi, null, null, null);
                m_fullImage = m_provider.EndGenerateImage(async);

                CropImage();
                RotateImage();
            }

            if (m_fullImage == null)
            {
                // With no image, null is returned instead of a task and Started is never raised.
                return null;
            }

            if (m_saveThumbnail)
            {
                SaveThumbnail();
            }

            // Reset so that a repeated Start reports progress from zero.
            m_totalImageCount = GetImageCount(m_maxZoomLevel);
            m_processedImagesCount = 0;
            m_lastProgress = 0;

            Point resBase = CalculateResolutionBaseCoordinates(m_fullImage.PixelWidth, m_fullImage.PixelHeight);
            Point offsetBase = CalculateSquaringBaseCoordinates(m_fullImage.PixelWidth, m_fullImage.PixelHeight);

            OnStarted();

            // Steps down to the highest level whose estimate fits. Levels above it are not
            // enqueued, so the status stays below m_maxZoomLevel and CheckAllTilesLoaded keeps
            // returning false.
            int zoom = m_maxZoomLevel;
            while (!CanRenderLevel(zoom))
            {
                zoom--;    
            }

            // Enqueue all of the work the we'll want to crunch.
            for (int level = 1; level < zoom + 1; level++)
            {
                RenderLevel(level, m_crunchQueue, resBase, offsetBase, m_fullImage);
            }

            return StartCrunchingTasks(m_crunchQueue);
        }

            

        /// <summary>
        /// Estimates whether every tile of a level can be queued. Levels already recorded as
        /// complete always pass.
        /// </summary>
        public bool CanRenderLevel(int level)
        {
            var status = MapsHelper.GetMapStatus(m_storage, m_mapId);
            if (status != null && level <= status.LevelCompleted)
            {
                // There is no need to calculate it wether we can render it, since it is already rendered.
                return true;
            }

            var canRender = true;            
            double levelTilesNumber = Math.Pow(2, level);

            // Passing true collects first, so the difference mostly reflects the probe's
            // allocation.
            var memBefore = GC.GetTotalMemory(true);

            var crunchTask = new GenerateTileAction(m_fullImage, m_storage, "", level, 0, 0, new Point(), new Point());
            // The probe passes through the shared crunch queue. Dequeue serves the highest
            // priority first, so it removes the probe only while no Expedite or Standard work is
            // queued. Start calls this before enqueuing any level.
            m_crunchQueue.Enqueue(QueuePriorities.Low, crunchTask);

            var memAfter = GC.GetTotalMemory(true);
            m_crunchQueue.Dequeue();

            // The cost of one tile times the level's tile count. Example: 2 KB at level 6 gives 2
            // KB * 64 * 64 = 8 MB.
            var memEstimate = Math.Abs(memAfter - memBefore) * (levelTilesNumber * levelTilesNumber);

            if (this.GetAvailableMemory() < memEstimate)
            {
                canRender = false;
            }

            return canRender;
        }

        public void Stop() {
            m_logger.TraceInformation("MapCruncher: Stopping all cruncher thread");
            // Clearing the field makes a second Stop do nothing.
            if (m_cancellationToken != null) {
                m_cancellationToken.Cancel();
                m_cancellationToken = null;
            }
            m_logger.TraceInformation("MapCruncher: Stopped all cruncher thread");
        }

        #endregion

        #region Private
        private long GetAvailableMemory()
        {
            using (var counter = new PerformanceCounter("Memory", "Available Bytes"))
            {
                return counter.RawValue;
            }
        }


        /// <summary>
        /// One digit per level, most significant bit first: the x bit adds 1 and the y bit adds 2,
        /// giving '0' to '3'. Example: x=3, y=1 at level 2 gives "13". The name length equals the
        /// level, so names never collide across levels.
        /// </summary>
        private static string GetTileName(int tileX, int tileY, int level) {
            var result = new StringBuilder();
            for (int i = level; i > 0; i--) {
                char value = '0';
                int mask = 1 << (i - 1);
                if ((tileX & mask) != 0) {
                    value++;
                }
                if ((tileY & mask) != 0) {
                    value++;
                    value++;
                }
                result.Append(value);
            }

            return result.ToString();
        }

        private void CropImage() {
            if (m_fullImage == null) {
                return;
            }

            try {
                // Crop sides are fractions of the image size. If opposite sides sum to 1 or more,
                // the width or height would be zero or negative, so the image is kept whole.
                if (m_cropBox.Top + m_cropBox.Bottom >= 1 || m_cropBox.Left + m_cropBox.Right >= 1) {
                    // Avoid having nothing left in the image.
                    return;
                }
                else if (m_cropBox.Top == 0 && m_cropBox.Bottom == 0 && m_cropBox.Left == 0 && m_cropBox.Right == 0) {
                    // No need to crop anything.
                    return;
                }

                // Example: 1000 px wide with Left 0.1 and Right 0.2 gives x 100 and width 700,
                // truncated to whole pixels.
                double left = m_cropBox.Left * m_fullImage.PixelWidth;
                double top = m_cropBox.Top * m_fullImage.PixelHeight;
                double width = m_fullImage.PixelWidth - left - m_cropBox.Right * m_fullImage.PixelWidth;
                double height = m_fullImage.PixelHeight - top - m_cropBox.Bottom * m_fullImage.PixelHeight;

                m_fullImage = new CroppedBitmap(m_fullImage, new Int32Rect((int)left, (int)top, (int)width, (int)height));
                // Frozen so the worker threads can draw from it.
                m_fullImage.Freeze();
            }
            catch (Exception ex) {
                // On failure, the uncropped image stays in use.
                m_logger.TraceError("MapCruncher: Exception while cropping image : " + ex.Message);
            }
        }


        /// <summary>
        /// Executes the entire enqueued work.
        /// </summary>
        /// <param name="queue">Next objects to crunch.</param>
        private bool ExecuteQueue(PriorityQueue<CruncherTask> queue) {
            bool errorOccured = false;
            // Tile tasks hold the read side while they run and a status task takes the write side,
            // so a level is recorded only after every tile dequeued before it has finished.
            var levelLock = new ReaderWriterLockSlim();
            CancellationTokenSource cancellation = m_cancellationToken;

            Action pFunc = () =>
            {
                try
                {
                    while (true)
                    {
                        // A stopped crunch takes no further work and does not report success.
                        if (cancellation == null || cancellation.IsCancellationRequested)
                        {
                            errorOccured = true;
                            break;
                        }

                        CruncherTask task = null;
                        int sizeQueue;
                        bool isStatus = false;
                        // The count check and the dequeue share one lock, so two workers never
                        // both take the last item.
                        lock (queue)
                        {
                            sizeQueue = queue.Count;
                            if (sizeQueue > 0)
                            {
                                task = (CruncherTask)queue.Dequeue();
                                m_processedImagesCount++;
                                isStatus = task is UpdateStatusAction;
                                if (!isStatus)
                                {
                                    levelLock.EnterReadLock();
                                }
                            }
                        }

                        if (task != null)
                        {
                            if (isStatus)
                            {
                                levelLock.EnterWriteLock();
                                try
                                {
                                    // After a failed tile the level is left unrecorded, so a later
                                    // run renders it again.
                                    if (!errorOccured && !task.Execute())
                                    {
                                        errorOccured = true;
                                    }
                                }
                                finally
                                {
                                    levelLock.ExitWriteLock();
                                }
                            }
                            else
                            {
                                try
                                {
                                    if (!task.Execute())
                                    {
                                        errorOccured = true;
                                    }
                                }
                                finally
                                {
                                    levelLock.ExitReadLock();
                                }
                            }
                            OnProgressChanged();
                        }

                        // A worker exits after taking the last item or finding the queue empty. It
                        // does not wait for items added later.
                        if (sizeQueue <= 1)
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // One failure anywhere makes the whole run report false. The other workers
                    // keep draining the queue.
                    errorOccured = true;
                    Console.WriteLine(ex.Message);
                }
            };

            // With a scheduler, ProcessorCount workers are started on it, and the call blocks
            // until all of them end.
            int nProcs = System.Environment.ProcessorCount;
            if (m_taskScheduler != null)
            {
                List<Task> tasks = new List<Task>();
                for (int i = 0; i < nProcs; i++)
                {
                    Task t = Task.Factory.StartNew(pFunc, CancellationToken.None, TaskCreationOptions.AttachedToParent, m_taskScheduler);
                    tasks.Add(t);
                }

                Task.WaitAll(tasks.ToArray());
            }
            else
            {
                Action<int, ParallelLoopState> action = new Action<int, ParallelLoopState>((num, state) => pFunc());

                ParallelOptions parallelOptions = new ParallelOptions();
                parallelOptions.MaxDegreeOfParallelism = nProcs;

                // Otherwise there is one iteration per item queued at this moment, each running
                // the full drain loop, with at most ProcessorCount at once. Iterations that find
                // the queue empty return at once.
                Parallel.For(0, queue.Count, parallelOptions, action);
            }

            levelLock.Dispose();
            return !errorOccured;
        }

        /// <summary>
        /// Initializer (called by public initializers).
        /// </summary>
        /// <param name="storage">Tiles storage</param>
        /// <param name="taskScheduler">Task scheduler</param>
        /// <param name="mapId">Map id</param>
        /// <param name="version">Map version</param>
        /// <param name="maxZoomLevel">Max zoom level</param>
        /// <param name="cropBox">Cropbox for flooplan</param>
        /// <param name="dpi">Image DPI</param>
        /// <param name="rotation">Map rotation</param>
        /// <param name="saveThumbnail">Flag indicatin if the thumbnail should be saved</param>
        private void Initialize(ITilesStorage storage, TaskScheduler taskScheduler, Guid mapId, Guid version, int maxZoomLevel, Thickness cropBox, int dpi, double rotation, bool saveThumbnail) {
            // Only stores the settings; cropping and rotating are left to the public initializers.
            m_storage = storage;
            m_taskScheduler = taskScheduler;
            m_mapId = mapId;
            m_version = version;
            m_maxZoomLevel = maxZoomLevel;
            m_cropBox = cropBox;
            m_dpi = dpi;
            m_rotation = rotation;
            m_saveThumbnail = saveThumbnail;
        }

        private void RenderLevel(int level, PriorityQueue<CruncherTask> queue, Point resolutionBase, Point squaringBase, BitmapSource fullSnapshot)
        {
            m_logger.TraceInformation("Rendering level {0} for map {1}", level, m_mapId);
            // Compute the number of tiles to render for this level depending on scale (only square tiles).
            double levelTilesNumber = Math.Pow(2, level);
            string mapDir = m_mapId.ToString("N");

            // Calculate the levels resolution
            Point realRes = CalculateRenderingResolution(level, resolutionBase);

            // Calculate the levels squaring offset
            Point realOffset = CalculateRenderingSquaringOffset(level, squaringBase);

            MapStatusXml status = MapsHelper.GetMapStatus(m_storage, m_mapId);
            // Levels at or below the recorded LevelCompleted are skipped entirely.
            if (status == null || (status != null && status.LevelCompleted < level)) {
                // Levels 1 to 4 go ahead of every Standard item, so the coarse levels come out
                // first.
                var queuePriority = (level < 5) ? QueuePriorities.Expedite : QueuePriorities.Standard;
                // Iterate over each row of tiles.
                for (int tileY = 0; tileY < levelTilesNumber; tileY++) {
                    // Iterate over each tile of the current row.
                    for (int tileX = 0; tileX < levelTilesNumber; tileX++) {
                        string tileName = GetTileName(tileX, tileY, level);
                        string filename = string.Format("{0}.png", tileName);
                        string outputFilePath = Path.Combine(mapDir, filename);

                        m_logger.TracePerformance("  Generate action for '{0}' ", outputFilePath);

                        queue.Enqueue(queuePriority, new GenerateTileAction(fullSnapshot, m_storage, outputFilePath,
                                                                            level, tileX, tileY, realRes, realOffset));
                    }
                }

                // Enqueue an action to update the status file for this level.
                m_logger.TracePerformance("  Updating status for map {0} level {1}", m_mapId, level);
                // Same priority, and enqueued after the level's tiles, so first-in-first-out order
                // dequeues it after all of them.
                queue.Enqueue(queuePriority, new UpdateStatusAction(m_mapId, m_version, level, m_storage));
            }
            else
            {
                m_logger.TraceInformation("Level {0} already exists for map {1}", level, m_mapId);
            }
        }

        /// <summary>
        /// Rotates the image
        /// </summary>
        private void RotateImage()
        {
            // Rotates the already cropped image; RotateTransform takes degrees.
            if (m_rotation != 0)
            {
                m_fullImage = new TransformedBitmap(m_fullImage, new RotateTransform(m_rotation));
                m_fullImage.Freeze();
            }
        }

        private Task<bool> StartCrunchingTasks(PriorityQueue<CruncherTask> queue) {

            // The actual crunching is performed here.
            Func<bool> pFunc = () => {
                this.m_processingTimeStopWatch.Start();
                var executeResult = ExecuteQueue(queue);
                // A blocking collection of all generations, once the queue has been drained.
                GC.Collect(2, GCCollectionMode.Forced);

                // Completed is raised only on success. On failure, the task result is false and no
                // event fires.
                if (executeResult)
                {
                    OnCompleted();
                }
                return executeResult;
            };

            m_cancellationToken = new CancellationTokenSource();
            var t = m_cancellationToken.Token;

            return Task.Factory.StartNew(pFunc, t);
        }
        #endregion

        #region Private Classes.

        public abstract class CruncherTask {
            protected readonly ITilesStorage m_storage;

            /// <summary>
            /// Executes the task.
            /// </summary>
            /// <returns>
            /// <value>True</value> if the method has successfully
            /// completed, <value>False</value> if an error occurred.
            /// </returns>
            public abstract bool Execute();

            protected CruncherTask(ITilesStorage storage) {
                this.m_storage = storage;
            }
        }

        public sealed class GenerateTileAction : CruncherTask {
            private readonly string m_outputFilePath;
            private readonly int m_level;
            private readonly Point m_resolution;
            private readonly BitmapSource m_source;
            private readonly Point m_squaringOffset;
            private readonly int m_xTileIndex;
            private readonly int m_yTileIndex;

            /// <summary>
            /// Initializes a new instance of the <see cref="GenerateTileAction"/> class.
            /// </summary>
            /// <param name="source">Source bitmap used to crunch the tile.</param>
            /// <param name="storage">Tiles storage.</param>
            /// <param name="outputFilePath">Image file path.</param>
            /// <param name="level">Level at which to crunch the bitmap.</param>
            /// <param name="xTileIndex">X axis position of the tile.</param>
            /// <param name="yTileIndex">Y axis position of the tile.</param>
            /// <param name="resolution">Map resolution </param>
            /// <param name="squaringOffset">Squaring offset </param>
            public GenerateTileAction(BitmapSource source, ITilesStorage storage, string outputFilePath, int level, int xTileIndex, int yTileIndex, Point resolution, Point squaringOffset)
                : base(storage) {
                m_source = source;
                m_outputFilePath = outputFilePath;
                m_level = level;
                m_xTileIndex = xTileIndex;
                m_yTileIndex = yTileIndex;
                m_resolution = resolution;
                m_squaringOffset = squaringOffset;
            }

            /// <summary>
            /// Places the whole scaled image so that only this tile's 256x256 window falls inside.
            /// Example: level 1, resolution 512x256, offset (0, 128), tile (1, 0) draws the image
            /// at (-256, 128), so the tile shows the right half with the image centred vertically.
            /// </summary>
            public DrawingVisual CreateTileDrawing() {
                var visual = new DrawingVisual();
                // Draw the Meat and Drink of the tile.
                DrawingContext drawingCtx = visual.RenderOpen();
                // Draw a background to avoid partial transparency in the rendering
                drawingCtx.DrawRectangle(Brushes.Transparent, new System.Windows.Media.Pen(), new Rect(0, 0, 256, 256));
                // Every action shares one source bitmap, so drawing from it is serialized.
                lock (m_source) {
                    drawingCtx.DrawImage(m_source, new Rect(-256 * m_xTileIndex + (int)m_squaringOffset.X, -256 * m_yTileIndex + (int)m_squaringOffset.Y, (int)m_resolution.X, (int)m_resolution.Y));
                }
                drawingCtx.Close();
                return visual;
            }

            /// <summary>
            /// Renders the tile visual to a PNG then saves it.
            /// </summary>
            /// <returns>
            /// <value>True</value> if the method has successfully completed,
            /// <value>False</value> if an error occurred.
            /// </returns>
            public override bool Execute() {
                bool outputSucceeded = true;

                try {
                    // If the file is already there, then don't bother to write the file (again).
                    if (!m_storage.Exists(m_outputFilePath)) {
                        var visual = CreateTileDrawing();
                        // Convert the visual to an image.
                        var image = new RenderTargetBitmap(256, 256, 96.0, 96.0, PixelFormats.Default);
                        image.Render(visual);

                        // Workaround : On low zoom levels, it's possible to end-up with a black image instead of an actual image
                        if(m_level <= 3 && IsBitmapEmpty(image))
                        {
                            // Workaround : Just re-render (GR-15815)
                            Console.WriteLine("An empty first level bitmap has been detected. Try re-rendering it...");
                            // The second render draws over the first, and there is only one retry.
                            image.Render(visual);
                        }

                        image.Freeze();
                        var bitmapFrame = BitmapFrame.Create(image);
                        bitmapFrame.Freeze();
                        var encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(bitmapFrame);

                        try {
                            using (Stream stream = m_storage.GetStream(m_outputFilePath, FileAccess.Write)) {
                                encoder.Save(stream);
                            }
                        }
                        catch (IOException) {
                            // Only IOExceptions from the write are caught here. Anything else
                            // reaches the outer handler, which also returns false.
                            outputSucceeded = false;
                        }
                    }
                }
                catch (Exception ex) {
                    outputSucceeded = false;
                    Console.WriteLine(ex);
                }

                return outputSucceeded;
            }

            public override string ToString() {
                return string.Format("{0} : X:{1} / Y:{2}", GetType().Name, m_xTileIndex, m_yTileIndex);
            }

            private bool IsBitmapEmpty(BitmapSource source)
            {
                // Bytes per row, rounded up to whole bytes. Example: 256 px at 32 bpp gives 1024,
                // and 262144 for the whole tile.
                var stride = source.PixelWidth * (source.Format.BitsPerPixel + 7) / 8;
                var arraySize = stride * source.PixelHeight;

                var isEmpty = true;
                var pixels = new byte[arraySize];
                source.CopyPixels(pixels, stride, 0);

                foreach (var value in pixels)
                {
                    // The bitmap counts as empty only if every byte, alpha included, is zero.
                    if (value != 0)
                    {
                        isEmpty = false;
                        break;
                    }
                }

                return isEmpty;
            }
        }

        public sealed class UpdateStatusAction : CruncherTask {
            /// <summary>
            /// Static, so status writes from every crunch in the process are serialized, not only
            /// those for this map.
            /// </summary>
            private static readonly object s_lock = new object();

            private readonly int m_level;
            private readonly Guid m_mapId;
            private readonly Guid m_version;

            /// <summary>
            /// Initializes a new instance of the <see cref="UpdateStatusAction"/> class.
            /// </summary>
            /// <param name="mapId">Map's identity of the entity to update.</param>
            /// <param name="level">Level to update.</param>
            public UpdateStatusAction(Guid mapId, Guid version, int level, ITilesStorage storage)
                : base(storage) {
                m_mapId = mapId;
                m_version = version;
                m_level = level;
            }

            public override bool Execute() {
                lock (s_lock) {
                    // Replaces the whole record with this level; only one level is kept.
                    MapStatusXml status = new MapStatusXml {
                        Version = m_version,
                        LevelCompleted = m_level
                    };
                    return MapsHelper.SaveMapStatus(m_storage, m_mapId, status);
                }
            }
        }
        #endregion
    }

    [XmlRoot("MapStatus")]   
    public sealed class MapStatusXml {
        #region Properties.
        /// <summary>
        /// Gets or sets a version which uniquely identifies the map version 
        /// from which the tiles are based on.
        /// </summary>
        [XmlElement("Version")]
        public Guid Version {
            get; set;
        }

        /// <summary>
        /// Levels at or below this value are treated as done by CanRenderLevel and RenderLevel.
        /// </summary>
        [XmlElement("LevelCompleted")]
        public int LevelCompleted {
            get; set;
        }
        #endregion
    }
}
