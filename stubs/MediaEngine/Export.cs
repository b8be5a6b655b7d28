// Part of the media engine stand-in (see MediaPlayerProxy.cs): the exporter, which writes a
// camera's video of a time range to a file, and the converter, which turns such a file into
// another format. The stand-in's exported file ("G64" here) holds the frames one after another:
// the signature "G64S", then for each frame its time (8 bytes, UTC ticks), its length (4 bytes)
// and its JPEG picture, little-endian; it is written by the archive file writer
// (G64FileWriter in common/Lantedor.Common/Video/IO), whose header record G64File.Read skips. The real archive format is the engine's and is not
// rebuilt; MP4 files are written as real MP4 (Mp4File in common).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Media.Conversion;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.VideoSurveillance.Interfaces.Video;

namespace Lantedor.Media.Export
{
    public enum StreamMode
    {
    }

    public enum ExportResult
    {
        Success,
        SuccessWithLatentFrames,
        NoVideoStreamWithinTimeRange,
        EncryptionTechnicalError,
        CameraNotFound,
        TooManyConnectionsTechnicalError,
        MaxConnectionLimitReached,
        InsufficientPrivilegeWithinTimeRange,
        ExportTechnicalError,
        Aborted,
        Skipped,
        NoFootage,
        Locked,
        Unavailable,
        Corrupt,
        Error,
        ImportFailedDiskFull,
        ArchivalFailedDiskFull,
        RestoreFailedDiskFull,
        ImportFailedGuidExists,
        ArchivalFailedGuidExists,
        RestoreFailedGuidExists,
        ImportFailedInputOutput,
        ArchivalFailedInputOutput,
        RestoreFailedInputOutput,
        IncompleteImport,
        NoWriteAccessOnDestination,
        RestoreFailedDatabaseDestinationInServer,
        ImportFailedNullSource,
    }

    /// <summary>A failed export, with its result.</summary>
    public class ExportException : Exception
    {
        public ExportException(ExportResult result, string message = null) : base(message ?? result.ToString())
        {
            Result = result;
        }

        public ExportException(ExportResult result, Exception innerException) : base(result.ToString(), innerException)
        {
            Result = result;
        }

        public ExportResult Result { get; }
    }


    /// <summary>What to export: the camera, its export stream, the range and where the file goes.</summary>
    public class G64ExportConfiguration
    {
        public G64ExportConfiguration(Guid cameraId, string streamId, IDatastoreProxy proxy, string applicationName,
            PhysicalAddress networkAdapter, List<Guid> sources, string exportFilePath)
        {
            CameraId = cameraId;
            StreamId = streamId;
            Proxy = proxy;
            ApplicationName = applicationName;
            NetworkAdapter = networkAdapter;
            Sources = sources;
            ExportFilePath = exportFilePath;
        }

        public Guid CameraId { get; }
        /// <summary>The address of the camera's export stream.</summary>
        public string StreamId { get; }
        public IDatastoreProxy Proxy { get; }
        public string ApplicationName { get; }
        public PhysicalAddress NetworkAdapter { get; }
        public List<Guid> Sources { get; }
        public string ExportFilePath { get; }
        public IDateTimeRange TimeRange { get; set; }
        public string OutputPath { get; set; }
        public Guid UserGuid { get; set; }
        public bool LegacyExport { get; set; }
        public Dictionary<string, object> AdditionalParameters { get; } = new Dictionary<string, object>();
    }

    /// <summary>The stand-in's exported file: frames with their times.</summary>
    public static class G64File
    {
        private static readonly byte[] Signature = { (byte)'G', (byte)'6', (byte)'4', (byte)'S' };

        public static void Write(string path, IEnumerable<KeyValuePair<DateTime, byte[]>> frames)
        {
            using (var writer = new Lantedor.Video.IO.G64FileWriter(path, new Lantedor.Video.IO.G64FileInfo()))
            {
                foreach (var frame in frames)
                    writer.AddFrame(frame.Key, frame.Value);
            }
        }

        /// <exception cref="InvalidDataException">The file is not one the exporter wrote.</exception>
        public static List<KeyValuePair<DateTime, byte[]>> Read(string path)
        {
            var frames = new List<KeyValuePair<DateTime, byte[]>>();
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                if (!reader.ReadBytes(4).SequenceEqual(Signature))
                    throw new InvalidDataException(path + " is not an exported video file.");
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    var ticks = reader.ReadInt64();
                    var length = reader.ReadInt32();
                    var data = reader.ReadBytes(length);
                    // Negative ticks mark the header and events an archive file's writer adds (G64FileWriter).
                    if (ticks >= 0)
                        frames.Add(new KeyValuePair<DateTime, byte[]>(new DateTime(ticks, DateTimeKind.Utc), data));
                }
            }
            return frames;
        }
    }
}

namespace Lantedor.Media
{
    using Lantedor.Media.Exporters;
    using Lantedor.Media.Export;

    public interface IMediaExporter : IDisposable
    {
        event EventHandler<ExportEndedEventArgs> ExportEnded;
        event EventHandler<ExportStatistics> StatisticsReceived;

        void ExportAsync(Lantedor.Media.Export.G64ExportConfiguration configuration);
    }
}

namespace Lantedor.Media.Exporters
{
    using Lantedor.Media.Export;

    public class ExportEndedEventArgs : EventArgs
    {
        public ExportEndedEventArgs(ExportResult result)
        {
            Result = result;
        }

        public ExportResult Result { get; }

        /// <summary>The result's name when the export did not succeed; empty when it did.</summary>
        public string ErrorMessage => Result == ExportResult.Success ? string.Empty : Result.ToString();
    }

    public class ExportStatistics : EventArgs
    {
        public ExportStatistics(double percentComplete)
        {
            ExportPercentComplete = percentComplete;
        }

        public double ExportPercentComplete { get; }
    }

    /// <summary>
    /// Exports the frames of the camera's export stream (a clip, as the player reads it) that fall
    /// in the range, 10 a second, limited to the user's archive viewing limitation when one is given.
    /// </summary>
    public class MediaExporter : IMediaExporter
    {
        private volatile bool m_disposed;

        public event EventHandler<ExportEndedEventArgs> ExportEnded;
        public event EventHandler<ExportStatistics> StatisticsReceived;

        public void ExportAsync(G64ExportConfiguration configuration)
        {
            Task.Run(() => ExportEnded?.Invoke(this, new ExportEndedEventArgs(Export(configuration))));
        }

        private ExportResult Export(G64ExportConfiguration configuration)
        {
            List<byte[]> pictures;
            try
            {
                pictures = MediaPlayerProxy.ReadClip(configuration.StreamId);
            }
            catch (Exception)
            {
                return ExportResult.CameraNotFound;
            }
            var range = configuration.TimeRange;
            var start = range.StartTime;
            if (configuration.AdditionalParameters.TryGetValue("SETUP_ArchiveViewingLimitation2", out var limit)
                && limit is TimeSpan limitation && limitation > TimeSpan.Zero && start < DateTime.UtcNow - limitation)
                start = DateTime.UtcNow - limitation;
            if (pictures.Count == 0 || range.EndTime <= start)
                return ExportResult.NoVideoStreamWithinTimeRange;
            var frames = new List<KeyValuePair<DateTime, byte[]>>();
            var interval = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / MediaPlayerProxy.FramesPerSecond);
            var total = (range.EndTime - start).Ticks / interval.Ticks;
            for (var time = start; time < range.EndTime && !m_disposed; time += interval)
            {
                frames.Add(new KeyValuePair<DateTime, byte[]>(time, pictures[(int)(time.Ticks / interval.Ticks % pictures.Count)]));
                if (frames.Count % MediaPlayerProxy.FramesPerSecond == 0)
                    StatisticsReceived?.Invoke(this, new ExportStatistics(100.0 * frames.Count / Math.Max(1, total)));
            }
            if (m_disposed)
                return ExportResult.ExportTechnicalError;
            G64File.Write(configuration.ExportFilePath, frames);
            StatisticsReceived?.Invoke(this, new ExportStatistics(100));
            return ExportResult.Success;
        }

        public void Dispose()
        {
            m_disposed = true;
        }
    }
}

namespace Lantedor.Media.Conversion
{
    using Lantedor.Media.Export;

    public enum ConversionResult
    {
        Success,
        SuccessWithLatentFrames,
        NoVideo,
        EncryptedVideo,
        UnsupportedVideoTypeOrCodec,
        SourceFileNotFound,
    }

    /// <summary>A failed conversion, with its result.</summary>
    public class ConversionException : Exception
    {
        public ConversionException(ConversionResult result, string message, Exception innerException)
            : base(message ?? result.ToString(), innerException)
        {
            Result = result;
        }

        public ConversionResult Result { get; }
    }

    public class ConversionResultInfo
    {
        public ConversionResultInfo(ConversionResult result, List<string> fileNames, string errorMessage = null, Exception exception = null)
        {
            Result = result;
            FileNames = fileNames;
            ErrorMessage = errorMessage;
            Exception = exception;
        }

        public ConversionResult Result { get; }
        public List<string> FileNames { get; }
        public string ErrorMessage { get; }
        public Exception Exception { get; }
    }

    public class ConversionProgressEventArgs : EventArgs
    {
        public ConversionProgressEventArgs(int progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }

        public int ProgressPercentage { get; }
    }

    /// <summary>What to convert, where to, and under which name; each format adds its own settings.</summary>
    public abstract class BaseConversionParameters
    {
        protected BaseConversionParameters(VideoFile inputFile, string outputDirectory, string outputName, string extension)
        {
            InputFile = inputFile;
            OutputDirectory = outputDirectory;
            OutputName = outputName;
            Extension = extension;
        }

        public VideoFile InputFile { get; }
        public string OutputDirectory { get; }
        public string OutputName { get; }
        public string Extension { get; }

        public string OutputPath => Path.Combine(OutputDirectory, OutputName + Extension);

        /// <summary>The part of the file to convert (054's conversion of a tile's range); the whole file when null.</summary>
        public IDateTimeRange TimeRange { get; set; }

        /// <summary>Writes the frames in this format, reporting progress in percent.</summary>
        internal abstract void Write(List<KeyValuePair<DateTime, byte[]>> frames, Action<int> progress);
    }

    /// <summary>Converts an exported file as its parameters say.</summary>
    public sealed class MediaConverter : IDisposable
    {
        private BaseConversionParameters m_parameters;

        public event EventHandler<ConversionProgressEventArgs> ProgressUpdated;

        public void Initialize(BaseConversionParameters parameters, IDatastoreProxy proxy)
        {
            m_parameters = parameters;
        }

        public Task<ConversionResultInfo> ConvertAsync(CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                if (!File.Exists(m_parameters.InputFile.Path))
                    return new ConversionResultInfo(ConversionResult.SourceFileNotFound, null, m_parameters.InputFile.Path);
                List<KeyValuePair<DateTime, byte[]>> frames;
                try
                {
                    frames = G64File.Read(m_parameters.InputFile.Path);
                }
                catch (InvalidDataException e)
                {
                    return new ConversionResultInfo(ConversionResult.UnsupportedVideoTypeOrCodec, null, e.Message, e);
                }
                var range = m_parameters.TimeRange;
                if (range != null)
                    frames = frames.Where(f => f.Key >= range.StartTime && f.Key < range.EndTime).ToList();
                if (frames.Count == 0)
                    return new ConversionResultInfo(ConversionResult.NoVideo, null);
                cancellationToken.ThrowIfCancellationRequested();
                m_parameters.Write(frames, p => ProgressUpdated?.Invoke(this, new ConversionProgressEventArgs(p)));
                return new ConversionResultInfo(ConversionResult.Success, new List<string> { m_parameters.OutputPath });
            }, cancellationToken);
        }

        public void Dispose()
        {
        }
    }
}

namespace Lantedor.Media.Conversion.G64
{
    /// <summary>To the encryptable G64x form: the frames as exported.</summary>
    public class G64xConversionParameters : BaseConversionParameters
    {
        public G64xConversionParameters(VideoFile inputFile, string outputDirectory, string outputName)
            : base(inputFile, outputDirectory, outputName, ".g64x")
        {
        }

        internal override void Write(List<KeyValuePair<DateTime, byte[]>> frames, Action<int> progress)
        {
            Lantedor.Media.Export.G64File.Write(OutputPath, frames);
            progress(100);
        }
    }
}

namespace Lantedor.Media.Conversion.Mp4
{
    public class Mp4ConversionParameters : BaseConversionParameters
    {
        public Mp4ConversionParameters(VideoFile inputFile, string outputDirectory, string outputName, bool exportAudio)
            : base(inputFile, outputDirectory, outputName, ".mp4")
        {
            ExportAudio = exportAudio;
        }

        /// <summary>The clips carry no audio, so there is none to export.</summary>
        public bool ExportAudio { get; }

        internal override void Write(List<KeyValuePair<DateTime, byte[]>> frames, Action<int> progress)
        {
            Lantedor.Video.IO.MP4.Mp4File.Write(OutputPath, frames, MediaPlayerProxy.ReadResolution(frames[0].Value).Width, MediaPlayerProxy.ReadResolution(frames[0].Value).Height);
            progress(100);
        }
    }
}

namespace Lantedor.Media.Conversion.Asf
{
    public class AsfProfile
    {
        public AsfProfile(Guid profile, string name)
        {
            Profile = profile;
            Name = name;
        }

        /// <summary>The profile the export uses when none is chosen: the first one offered (054's conversion settings).</summary>
        public static AsfProfile DefaultProfile => AsfProfiles.Profiles[0];

        public Guid Profile { get; }
        public string Name { get; }
    }

    /// <summary>The ASF encoding profiles offered for export.</summary>
    public static class AsfProfiles
    {
        public static IList<AsfProfile> Profiles { get; } = new List<AsfProfile>
        {
            new AsfProfile(new Guid("7b4d0b4d-2a8e-4d0a-9f50-6a3d0c1e0001"), "Windows Media Video, camera resolution"),
        };
    }

    /// <summary>
    /// To ASF, through 030's writer on the Windows Media Format SDK (wmvcore.dll, Windows only):
    /// creating the writer calls the SDK, which is absent here, so the conversion ends there.
    /// </summary>
    public class AsfConversionParameters : BaseConversionParameters
    {
        public AsfConversionParameters(VideoFile inputFile, string outputDirectory, string outputName, bool displayDateTime,
            bool displayCameraName, bool exportAudio, Guid profileId)
            : base(inputFile, outputDirectory, outputName, ".asf")
        {
            DisplayDateTime = displayDateTime;
            DisplayCameraName = displayCameraName;
            ExportAudio = exportAudio;
            ProfileId = profileId;
        }

        public bool DisplayDateTime { get; }
        public bool DisplayCameraName { get; }
        public bool ExportAudio { get; }
        public Guid ProfileId { get; }

        internal override void Write(List<KeyValuePair<DateTime, byte[]>> frames, Action<int> progress)
        {
            using (new Lantedor.Media.Interop.AsfFileWriter(Lantedor.Diagnostics.Logging.GlobalLogManager.GetClassLogger(typeof(AsfConversionParameters))))
            {
                // The writer's sample calls are not in the checkout (030 holds its construction
                // and release only).
                throw new NotSupportedException("The ASF writer's sample calls are not in the checkout.");
            }
        }
    }
}

namespace Lantedor.Media.Rendering.Engine.Factory
{
    /// <summary>Makes the rendering engines of a player (none here: the stand-in does not render).</summary>
    public interface IRenderingEngineFactory
    {
    }
}
