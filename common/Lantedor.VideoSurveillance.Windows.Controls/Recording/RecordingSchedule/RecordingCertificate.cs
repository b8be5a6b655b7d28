// Written from its callers in 054 (the recording page checks that an encrypting archiver has a certificate that has
// not expired, and saves the certificates' texts).
using System;

namespace Lantedor.VideoSurveillance.Windows.Controls.Recording.RecordingSchedule
{
    /// <summary>A certificate the recorded video is encrypted for: its text, subject and expiry.</summary>
    public class RecordingCertificate
    {
        public RecordingCertificate(string certificateString, string subject, DateTime expirationTime)
        {
            CertificateString = certificateString;
            Subject = subject;
            ExpirationTime = expirationTime;
        }

        /// <summary>The certificate as the archiver stores it (base-64 DER).</summary>
        public string CertificateString { get; }
        public string Subject { get; }
        public DateTime ExpirationTime { get; }
    }
}
