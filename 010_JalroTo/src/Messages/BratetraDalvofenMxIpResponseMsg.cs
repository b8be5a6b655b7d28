/*
 * Carries the fields ParseGetResponse reads from an MxIP reply; Data holds one character per
 * payload byte.
 */
namespace JalroTo.Messages
{
    public class BratetraDalvofenMxIpResponseMsg
    {
        public byte SequenceNumber { get; set; }
        public uint RequestId { get; set; }
        public byte Group { get; set; }
        public byte Var { get; set; }
        public byte Activity { get; set; }
        public string Data { get; set; }
    }
}
