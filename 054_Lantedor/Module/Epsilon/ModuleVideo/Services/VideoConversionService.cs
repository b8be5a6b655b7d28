// The module's video conversion service (IVideoConversionService), which the checkout names and does not hold: written
// from its callers (the vault's and the tiles' convert commands, the conversion dialog and tray). The module discovers it
// as an IService. It asks where and how to convert the files (the conversion settings dialog), then converts them one
// after another through the media engine's converter (stubs/MediaEngine), as 044's export sessions do: to ASF with the
// profile, audio and date/time chosen, or to MP4 or G64x when the conversion says so. The ASF writer is the Windows Media
// Format SDK's (030), absent here: an ASF conversion ends in error.
// Also the members its callers name on the class itself: the ASF profiles the conversion settings offer and a conversion
// state's text, which is the conversion's own.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Epsilon.ModuleVideo.Conversion;
using Lantedor.Epsilon.ModuleVideo.Export;
using Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.G64;
using Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.Mp4;
using Lantedor.Media.Conversion;
using Lantedor.Media.Conversion.Asf;
using Lantedor.Media.Conversion.G64;
using Lantedor.Media.Conversion.Mp4;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.Convert;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.VideoSurveillance.Interfaces.Contents;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.Interfaces.Video;
using Lantedor.Workspace.Services;
using EpsilonWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Epsilon.ModuleVideo.Services
{
    public class VideoConversionService : VideoConversionQueue, IVideoConversionService, IService
    {
        private EpsilonWorkspace m_workspace;
        private VideoConversionDialog m_dialog;

        public static IEnumerable<AsfProfile> GetAsfProfiles()
        {
            return AsfProfiles.Profiles;
        }

        public static string GetVideoConversionStateString(VideoConversionState state)
        {
            return VideoFileConversion.GetVideoConversionStateString(state);
        }

        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            m_workspace = workspace as EpsilonWorkspace;
            Proxy = m_workspace?.Proxy;
        }

        public void ShowConversionSettingsDialog(IList<IVideoFile> videoFiles)
        {
            ConvertAsked(videoFiles.Select(file => new VideoFileConversion(file.FilePath)).ToList());
        }

        /// <summary>The sequence's range of the file, to MP4 or G64x when its format is one of those, else as the dialog says.</summary>
        public void ShowConversionSettingsDialog(IVideoFile videoFile, IVideoExportSequence sequence)
        {
            var conversion = new VideoFileConversion(videoFile.FilePath) { CameraTimeZone = videoFile.TimeZone };
            var range = sequence as IVideoContentSequence;
            if (range != null)
            {
                conversion.StartTime = range.BeginTime;
                conversion.EndTime = range.EndTime;
            }
            var format = (sequence as VideoExportSequence)?.Options;
            conversion.IsMp4Conversion = format is VideoExportFormatMp4Options;
            conversion.IsG64XConversion = format is VideoExportFormatG64Options;
            ConvertAsked(new List<VideoFileConversion> { conversion });
        }

        /// <summary>Shows the conversions of the session, in the dialog already open if there is one.</summary>
        public void ShowConversionDialog()
        {
            if (m_dialog == null)
            {
                m_dialog = new VideoConversionDialog();
                m_dialog.Initialize(m_workspace, this);
                // Closing the dialog disposes it; the next one is new.
                m_dialog.Closed += (sender, e) => m_dialog = null;
            }
            m_dialog.Show();
        }

        public IVideoConversionSettingsCtl GetConversionSettingsCtl()
        {
            return new VideoConversionSettingsCtl();
        }

        /// <summary>Converts the files once the settings dialog has given them their destination and options, and shows the conversions.</summary>
        private void ConvertAsked(List<VideoFileConversion> conversions)
        {
            var dialog = new VideoConversionSettingsDialog();
            dialog.Initialize(m_workspace, this, conversions.ToList<IVideoFileConversion>());
            if (dialog.ShowDialog() != true)
                return;
            Convert(conversions);
            ShowConversionDialog();
        }
    }

    /// <summary>
    /// The conversions of the session: each file converted in turn through the media engine's converter, following its
    /// progress and state until it ends, fails or is cancelled. The conversions and the events are updated on the thread
    /// that asked for the conversion (their dialog's).
    /// </summary>
    public class VideoConversionQueue
    {
        private readonly ObservableCollection<IVideoFileConversion> m_conversions = new ObservableCollection<IVideoFileConversion>();
        /// <summary>The conversions to run, each with its converter's parameters for the file once read.</summary>
        private readonly List<KeyValuePair<VideoFileConversion, Func<VideoFile, BaseConversionParameters>>> m_waiting = new List<KeyValuePair<VideoFileConversion, Func<VideoFile, BaseConversionParameters>>>();
        private readonly object m_lock = new object();
        private VideoFileConversion m_current;
        private CancellationTokenSource m_cancel;
        private SynchronizationContext m_context;

        public VideoConversionQueue()
        {
            FileConversions = new ReadOnlyObservableCollection<IVideoFileConversion>(m_conversions);
        }

        /// <summary>The Directory connection the converter is given.</summary>
        protected IDatastoreProxy Proxy { get; set; }

        public ReadOnlyObservableCollection<IVideoFileConversion> FileConversions { get; }

        public bool IsConverting { get; private set; }

        public event EventHandler<ConversionStartedEventArgs> ConversionStarted;

        public event EventHandler<ConversionCompletedEventArgs> ConversionCompleted;

        public event EventHandler ConversionsStarted;

        public event EventHandler ConversionsCompleted;

        public event EventHandler ConversionChanged;

        /// <summary>Converts the files to their destination folder as their options say, after those already asked.</summary>
        public void Convert(IList<VideoFileConversion> conversions)
        {
            m_context = SynchronizationContext.Current;
            bool start;
            lock (m_lock)
            {
                foreach (var conversion in conversions)
                {
                    // Read here, on the conversion's own thread.
                    m_waiting.Add(new KeyValuePair<VideoFileConversion, Func<VideoFile, BaseConversionParameters>>(conversion, GetParameters(conversion)));
                    conversion.State = VideoConversionState.Waiting;
                    m_conversions.Add(conversion);
                }
                start = !IsConverting && m_waiting.Count > 0;
                IsConverting |= start;
            }
            if (start)
            {
                ConversionsStarted?.Invoke(this, EventArgs.Empty);
                Task.Run(() => ConvertWaiting());
            }
            ConversionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Cancels the conversions that have not ended.</summary>
        public void CancelConversions(IList<IVideoFileConversion> fileConversions)
        {
            foreach (var conversion in fileConversions.OfType<VideoFileConversion>())
            {
                lock (m_lock)
                {
                    if (conversion == m_current)
                    {
                        m_cancel.Cancel();
                        continue;
                    }
                    if (m_waiting.RemoveAll(waiting => waiting.Key == conversion) == 0)
                        continue;
                }
                conversion.State = VideoConversionState.Cancelled;
            }
            ConversionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Removes from FileConversions those that have ended.</summary>
        public void ClearConversions(IList<IVideoFileConversion> fileConversions)
        {
            lock (m_lock)
            {
                // Found by reference, as a DependencyObject's Equals does (Mono's WindowsBase has none).
                for (int i = m_conversions.Count - 1; i >= 0; i--)
                {
                    var conversion = m_conversions[i];
                    if (fileConversions.Any(c => c == conversion) && conversion != m_current && m_waiting.All(waiting => waiting.Key != conversion))
                        m_conversions.RemoveAt(i);
                }
            }
            ConversionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The converter's parameters of the conversion's format, writing the file under its own name in the destination.</summary>
        private static Func<VideoFile, BaseConversionParameters> GetParameters(VideoFileConversion conversion)
        {
            var folder = conversion.Destination;
            var name = Path.GetFileNameWithoutExtension(conversion.SourceFilePath);
            var options = conversion.ConversionOptions as VideoConversionOptions;
            bool audio = options != null && options.ExportAudio, dateTime = options != null && options.DisplayDateTime;
            var profile = options != null ? options.Profile : Guid.Empty;
            var range = conversion.EndTime > conversion.StartTime ? new DateTimeRange(conversion.StartTime, conversion.EndTime) : null;
            Func<VideoFile, BaseConversionParameters> parameters;
            if (conversion.IsG64XConversion == true)
                parameters = file => new G64xConversionParameters(file, folder, name);
            else if (conversion.IsMp4Conversion == true)
                parameters = file => new Mp4ConversionParameters(file, folder, name, audio);
            else
                parameters = file => new AsfConversionParameters(file, folder, name, dateTime, false, audio, profile);
            return file =>
            {
                var converted = parameters(file);
                converted.TimeRange = range;
                return converted;
            };
        }

        private void ConvertWaiting()
        {
            while (true)
            {
                Func<VideoFile, BaseConversionParameters> parameters;
                lock (m_lock)
                {
                    if (m_waiting.Count == 0)
                    {
                        IsConverting = false;
                        break;
                    }
                    m_current = m_waiting[0].Key;
                    parameters = m_waiting[0].Value;
                    m_waiting.RemoveAt(0);
                    m_cancel = new CancellationTokenSource();
                }
                ConvertCurrent(parameters);
            }
            Post(() => ConversionsCompleted?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Converts the current file as 044's export session does; a cancel is never reported as an error.</summary>
        private void ConvertCurrent(Func<VideoFile, BaseConversionParameters> parameters)
        {
            var conversion = m_current;
            var source = m_current.SourceFilePath;
            var token = m_cancel.Token;
            Post(() =>
            {
                conversion.State = VideoConversionState.Started;
                ConversionStarted?.Invoke(this, new ConversionStartedEventArgs(source));
                ConversionChanged?.Invoke(this, EventArgs.Empty);
            });

            var state = VideoConversionState.ConvertingError;
            string error = null, output = null;
            try
            {
                using (var converter = new MediaConverter())
                {
                    converter.ProgressUpdated += (sender, e) => Post(() =>
                    {
                        conversion.Progress = e.ProgressPercentage;
                        ConversionChanged?.Invoke(this, EventArgs.Empty);
                    });
                    var converted = parameters(new VideoFile(source, true));
                    System.IO.Directory.CreateDirectory(converted.OutputDirectory);
                    converter.Initialize(converted, Proxy);
                    var result = converter.ConvertAsync(token).GetAwaiter().GetResult();
                    token.ThrowIfCancellationRequested();
                    if (result.Result == ConversionResult.Success || result.Result == ConversionResult.SuccessWithLatentFrames)
                    {
                        state = VideoConversionState.ExportDone;
                        output = result.FileNames.First();
                    }
                    else
                        error = result.ErrorMessage ?? result.Result.ToString();
                }
            }
            catch (OperationCanceledException)
            {
                state = VideoConversionState.Cancelled;
            }
            catch (Exception e)
            {
                // The source gone, the destination refused, or the format's writer missing (ASF).
                error = e.Message;
            }

            lock (m_lock)
                m_current = null;
            Post(() =>
            {
                // The state first: changing it clears the output path and progress.
                conversion.State = state;
                conversion.ErrorMessage = error ?? string.Empty;
                if (output != null)
                {
                    conversion.FilePath = output;
                    conversion.Progress = 100;
                }
                ConversionCompleted?.Invoke(this, new ConversionCompletedEventArgs());
                ConversionChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>Runs the update on the thread that asked for the conversion, or here when it has no synchronization context.</summary>
        private void Post(Action update)
        {
            if (m_context != null)
                m_context.Post(_ => update(), null);
            else
                update();
        }
    }
}
