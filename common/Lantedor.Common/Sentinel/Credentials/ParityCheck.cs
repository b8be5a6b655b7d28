// Written from its callers (039's custom card format editor): a parity bit of a Wiegand card format as the editor
// changes it.
namespace Lantedor.Sentinel.Credentials
{
    /// <summary>
    /// A parity bit of a card format: the bit's position, whether it makes the bits it covers even or odd, the order it
    /// is worked out in (a parity bit may cover another), and the mask of the bits it covers.
    /// </summary>
    public class ParityCheck
    {
        public enum Type
        {
            Even,
            Odd
        }

        /// <summary>An empty parity bit, which XML import fills.</summary>
        public ParityCheck()
        {
        }

        public ParityCheck(int parityPosition, Type parityType, int priority, string mask)
        {
            ParityPosition = parityPosition;
            ParityType = parityType;
            Priority = priority;
            Mask = mask;
        }

        public int ParityPosition { get; set; }

        public Type ParityType { get; set; }

        public int Priority { get; set; }

        /// <summary>One character per bit of the card; the bits the parity covers are marked.</summary>
        public string Mask { get; set; }
    }
}
