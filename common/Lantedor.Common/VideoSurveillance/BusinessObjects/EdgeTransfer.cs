// Written from its callers in 051: the edge transfer settings of an archiver.
using System;
using System.Linq;
using System.Text;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class EdgeTransfer : IEquatable<EdgeTransfer>
    {
        /// <summary>Bits of a group's AllBlnValues.</summary>
        [Flags]
        public enum EdgeTransferEncoderGroupValues
        {
            None = 0,
            NextStartExecution = 0x01,
        }

        /// <summary>The unit of a group's schedule (its ScheduleTimeUnit).</summary>
        public enum ScheduleType
        {
            Minutes,
            Hours,
            Days,
            Weeks,
        }

        public int SimultaneousDownload { get; set; }
        public string XML { get; set; } = string.Empty;
        public IEdgeTransferEncoder[] EdgeTransferEncoders { get; set; } = new IEdgeTransferEncoder[0];
        public IEdgeTransferGroup[] EdgeTransferGroups { get; set; } = new IEdgeTransferGroup[0];

        /// <summary>The encoder list as the engine's settings take it: hexadecimal, 16 bytes of encoder, 16 of group and a byte of each flag an encoder.</summary>
        public string OmnicastEdgeEncodersSerialized()
        {
            var sb = new StringBuilder();
            foreach (var encoder in EdgeTransferEncoders)
            {
                var bytes = encoder.Encoder.ToByteArray().Concat(encoder.Group.ToByteArray())
                    .Concat(new[] { (byte)(encoder.TransferOnConnection ? 1 : 0), (byte)(encoder.TransferOnSchedule ? 1 : 0) });
                foreach (var b in bytes)
                {
                    sb.Append(b.ToString("X2"));
                }
            }
            return sb.ToString();
        }

        public bool Equals(EdgeTransfer other)
        {
            return other != null && SimultaneousDownload == other.SimultaneousDownload && XML == other.XML
                   && OmnicastEdgeEncodersSerialized() == other.OmnicastEdgeEncodersSerialized()
                   && EdgeTransferGroups.Select(g => g.GroupKey).SequenceEqual(other.EdgeTransferGroups.Select(g => g.GroupKey));
        }

        public override bool Equals(object obj) => Equals(obj as EdgeTransfer);

        public override int GetHashCode() => SimultaneousDownload ^ (XML ?? string.Empty).GetHashCode();
    }
}
