using System;
using System.ServiceModel;
using Lantedor.Platform.BusinessObjects;
using Lantedor.Archiver.ArchiveTransfer.ArchiveImporter.MediaImporterService;
using Lantedor.Media;
using System.Runtime.Serialization;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Data;

namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter.MediaImporterService
{
	/// <summary>
	/// Contract for importing one media file: read its info, receive the target entity, then import
	/// into separate video and audio destination paths.
	/// </summary>
	public interface IFileImporterService
    {
		bool Subscribed { get; set; }
		string FileFullPath { get; set; }
		string ServiceName { get; set; }
		/// <summary>
		/// The timezone arguments decide how dates in the returned info are interpreted. Call this
		/// before StartImport so the caller can check IsFileOpened and IsVideoStreamPresent first.
		/// </summary>
		ImportFileInfo GetImportingFileInfo(bool useUnitTimezone, string timeZoneId);
		void SetMediaFileInfo(MediaImportInfo mediaInfo);
		event EventHandler<TransferProgressEventArgs> TransferProgressEvent;
		/// <summary>
		/// When removeAudio is true the audio destination is not meant to be filled. The returned
		/// flags and sizes report what was actually written, which can differ from the request.
		/// </summary>
		ImportationResults StartImport(string dstVideoFilePath, string dstAudioFilePath, bool removeAudio);
		/// <summary>
		/// Stops an import that is already running. Progress is reported through
		/// TransferProgressEvent until then.
		/// </summary>
		void AbortImport();
    }
    /// <summary>
    /// Class that contains file media information for importation process.
    /// </summary>
    [DataContract]
	public struct ImportFileInfo
	{
		/// <summary>
		/// Holds informations if the file is valid for import or not
		/// </summary>
		[DataMember]
		public Boolean IsFileOpened;
		/// <summary>
		/// Holds informations about the presence of videostream in the file considered.
		/// </summary>
		[DataMember]
		public Boolean IsVideoStreamPresent;
		/// <summary>
		/// Holds informations about the support of AudioStream in the file considered.
		/// </summary>
		[DataMember]
		public Boolean IsAudioSupported;
		/// <summary>
		/// Holds informations about the presence of audiostream in the file considered.
		/// </summary>
		[DataMember]
		public Boolean IsAudioStreamPresent;
		/// <summary>
		/// Holds the start datetime of the videostrean considered
		/// </summary>
		[DataMember]
		public DateTime VideoStartDate;
		/// <summary>
		///  Holds the end datetime of the videostrean considered
		/// </summary>
		[DataMember]
		public DateTime VideoEndDate;
		/// <summary>
		/// Holds the start datetime of the audiostrean considered
		/// </summary>
		[DataMember]
		public DateTime AudioStartDate;
		/// <summary>
		///  Holds the end datetime of the audiostrean considered
		/// </summary>
		[DataMember]
		public DateTime AudioEndDate;
		/// <summary>
		/// Holds the information if the timestamps are valid
        /// If true, all timestamps/durations in media file are valid
		/// </summary>
		[DataMember]
		public Boolean ValidDatesAndDurations;
	}
	/// <summary>
	/// Class that contains result file media information after importation process.
	/// </summary>
	[DataContract]
	public struct ImportationResults
	{
		/// <summary>
		/// Holds the real start datetime of the audiostrean considered
		/// </summary>
		[DataMember]
		public DateTime RealAudioStartDate;
		/// <summary>
		/// Holds the real start datetime of the videostrean considered
		/// </summary>
		[DataMember]
		public DateTime RealVideoStartDate;
		/// <summary>
		///  Holds the real end datetime of the audiostrean considered
		/// </summary>
		[DataMember]
		public DateTime RealAudioEndDate;
		/// <summary>
		/// Holds the real end datetime of the videostrean considered
		/// </summary>
		[DataMember]
		public DateTime RealVideoEndDate;
		/// <summary>
		/// Holds the real size of the audiostrean considered. It represent the size of the audio part imported.
		/// </summary>
		[DataMember]
		public Int64 AudioFileSize;
		/// <summary>
		/// Holds the real size of the videostream considered. It represent the size of the video part imported.
		/// </summary>
		[DataMember]
		public Int64 VideoFileSize;
		/// <summary>
		/// Boolean set to true if audio stream imported
		/// </summary>
		[DataMember]
		public Boolean AudioImported;
		/// <summary>
		/// Boolean set to true if video stream imported from the unit.
		/// </summary>
		[DataMember]
		public Boolean VideoImported;
		/// <summary>
		/// Boolean set to true if video stream imported from the unit but audio truncated due to too much drifting.
		/// </summary>
		[DataMember]
		public Boolean AudioTruncated;
	}

    /// <summary>
    /// Target identity for an imported file. The fields are serialized by DataContract, so renaming
    /// one changes the wire contract. For clustered files OriginGuid is the remote archiver and
    /// UsageGuid the local archiver.
    /// </summary>
    [DataContract]
	public struct MediaImportInfo
	{
		/// <summary>
		/// Holds the entity (CollectionId) associated to the file.
		/// </summary>
		[DataMember]
		public Guid CollectionGuid;
		/// <summary>
		/// Holds the entity name (Collection) associated to the file.
		/// </summary>
		[DataMember]
		public string CollectionName;
		/// <summary>
		/// Holds the media type guid of the file
		/// </summary>
		[DataMember]
		public Guid MediaTypeGuid;
		/// <summary>
		/// Holds the encoder (CameraId) associated to the file.
		/// </summary>
		[DataMember]
		public Guid EncodeGuid;
		/// <summary>
		/// Holds the encoder name associated to the file.
		/// </summary>
		[DataMember]
		public string EncoderName;
		/// <summary>
		/// Holds the timezone associated to the file.
		/// </summary>
		[DataMember]
		public string TimezoneId;
		/// <summary>
		/// Holds the origin Guid associated to the file.
		/// Remote ArchiverId for ClusteredFile
		/// </summary>
		[DataMember]
		public Guid OriginGuid;
		/// <summary>
		/// Holds the Archive device to use to import the file.
		/// The ArchiverId for ClusteredFiles.
		/// </summary>
		[DataMember]
		public Guid UsageGuid;
	}
}
