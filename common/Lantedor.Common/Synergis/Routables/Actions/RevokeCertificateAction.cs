// Written from its callers in 054 (the recording page revokes the encryption certificates removed from a camera).
using System.Collections.Generic;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>Asks the camera's archiver to stop encrypting with these certificates.</summary>
    public class RevokeCertificateAction : Action
    {
        /// <summary>The certificates revoked, as the encoder lists them.</summary>
        public List<string> Certificates { get; set; } = new List<string>();
    }
}
