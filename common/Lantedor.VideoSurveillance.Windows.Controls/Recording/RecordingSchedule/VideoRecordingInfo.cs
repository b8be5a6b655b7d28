// Written from its callers in 054 (the recording page, the initial configuration's recording settings and its camera
// items edit an archiver's recording settings through it): loaded from the recording XML with the schedules' modes,
// exported back to it, and the encryption certificates read from their text.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Lantedor.VideoSurveillance.BusinessObjects;

namespace Lantedor.VideoSurveillance.Windows.Controls.Recording.RecordingSchedule
{
    /// <summary>The recording settings of an archiver (or of a camera) as the recording schedule control edits them.</summary>
    public class VideoRecordingInfo
    {
        /// <summary>True when the archiver encrypts what it records.</summary>
        public bool IsEncryptionEnabled { get; set; }

        /// <summary>Raised when the settings are loaded anew.</summary>
        public event EventHandler Modified;

        /// <summary>True when the recording modes must be set again (the archiver changed).</summary>
        public bool IsResetRecordingModeRequired { get; set; }

        public bool RecordAudio { get; set; }
        public bool RecordMetadata { get; set; }
        public bool AutomaticCleanup { get; set; }
        public int RetentionPeriod { get; set; }
        public int PreEventRecordingTime { get; set; }
        public int PostEventRecordingTime { get; set; }
        public int DefaultManualRecordingTime { get; set; }

        /// <summary>The archiving mode of each schedule.</summary>
        public ObservableCollection<ScheduledArchivingMode> ScheduledArchivingModes { get; } = new ObservableCollection<ScheduledArchivingMode>();

        /// <summary>The certificates the video is encrypted for.</summary>
        public ObservableCollection<RecordingCertificate> Certificates { get; } = new ObservableCollection<RecordingCertificate>();

        /// <summary>Takes the settings and the schedules' modes.</summary>
        public void LoadFrom(VideoRecordingXml recording, IEnumerable<ScheduledArchivingMode> schedules)
        {
            RecordAudio = recording.AudioRecording;
            RecordMetadata = recording.MetadataRecording;
            AutomaticCleanup = recording.AutomaticCleanup;
            RetentionPeriod = recording.RetentionPeriod;
            PreEventRecordingTime = recording.PreEventRecordingTime;
            PostEventRecordingTime = recording.PostEventRecordingTime;
            DefaultManualRecordingTime = recording.DefaultManualRecordingTime;
            ScheduledArchivingModes.Clear();
            foreach (var schedule in schedules ?? Enumerable.Empty<ScheduledArchivingMode>())
                ScheduledArchivingModes.Add(schedule);
            Modified?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Writes the settings and the schedules' modes to the recording XML.</summary>
        public void ExportTo(VideoRecordingXml recording)
        {
            recording.AudioRecording = RecordAudio;
            recording.MetadataRecording = RecordMetadata;
            recording.AutomaticCleanup = AutomaticCleanup;
            recording.RetentionPeriod = RetentionPeriod;
            recording.PreEventRecordingTime = PreEventRecordingTime;
            recording.PostEventRecordingTime = PostEventRecordingTime;
            recording.DefaultManualRecordingTime = DefaultManualRecordingTime;
            recording.ScheduledArchivingModes = ScheduledArchivingModes.Select(s => new ScheduledArchivingModeXml(s.ScheduleId, s.ArchivingMode)).ToList();
        }

        /// <summary>Replaces the certificates with those the texts (base-64 DER) hold.</summary>
        public void SetCertificates(IEnumerable<string> certificates)
        {
            Certificates.Clear();
            foreach (string text in certificates)
            {
                var certificate = new X509Certificate2(Convert.FromBase64String(text));
                Certificates.Add(new RecordingCertificate(text, certificate.Subject, certificate.NotAfter));
            }
        }
    }
}
