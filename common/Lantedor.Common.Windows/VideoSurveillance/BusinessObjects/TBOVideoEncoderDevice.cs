// Written from its callers in 054 (the recording page edits the recording and encryption of a camera's encoder on
// its archiver).
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.DSProxy.BO;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    /// <summary>The directory proxy's business object of a video encoder; the proxy makes the concrete one.</summary>
    public abstract class TBOVideoEncoderDevice : TBOEntity
    {
        /// <summary>True when the encoder has its own recording settings rather than its archiver's.</summary>
        public abstract bool UseCustomRecordingSettings { get; set; }

        public abstract VideoRecordingXml Recording { get; set; }

        /// <summary>Whether the archiver encrypts the encoder's video, and for which certificates.</summary>
        public abstract EncryptionXml Encryption { get; }

        public abstract bool EncryptionEnabled { get; set; }

        /// <summary>The certificates (base-64 DER) the video is encrypted for.</summary>
        public abstract List<string> EncryptionCertificates { get; set; }

        /// <summary>The unit the encoder belongs to.</summary>
        public abstract Guid PhysicalParent { get; }
    }
}
