// Written from its callers in 054 (the recording settings read whether an archiver or an encoder encrypts video,
// and for which certificates).
using System;
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    /// <summary>The encryption of recorded video: on or off, and the certificates (base-64 DER) it is encrypted for.</summary>
    [Serializable]
    public class EncryptionXml
    {
        public bool Enabled { get; set; }

        public List<string> EncryptionCertificates { get; set; } = new List<string>();
    }
}
