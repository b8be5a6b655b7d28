// Written from its callers in 051: the engine's edge transfer state, handed back to it in its settings.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class EdgeTransferStatus
    {
        public string XML { get; set; } = string.Empty;
        public List<IEdgeTransferEncoderStatus> EdgeTransferEncoderStatusList { get; set; } = new List<IEdgeTransferEncoderStatus>();

        /// <summary>The list in hexadecimal: encoder, status, details, then each time's ticks.</summary>
        public string EdgeTransferEncoderStatusListOmniSerialized()
        {
            var sb = new StringBuilder();
            foreach (var s in EdgeTransferEncoderStatusList)
            {
                var bytes = s.Encoder.ToByteArray()
                    .Concat(System.BitConverter.GetBytes(s.Status)).Concat(System.BitConverter.GetBytes(s.Details))
                    .Concat(new[] { s.LastTransferedFrame, s.LastTransferStart, s.LastTransferEnd, s.NextTransferStart, s.LastDownloadAttempt }
                        .SelectMany(t => System.BitConverter.GetBytes(t.Ticks)))
                    .Concat(s.Group.ToByteArray());
                foreach (var b in bytes)
                {
                    sb.Append(b.ToString("X2"));
                }
            }
            return sb.ToString();
        }
    }
}
