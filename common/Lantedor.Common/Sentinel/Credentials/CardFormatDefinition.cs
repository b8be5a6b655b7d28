using System;
using System.Collections.Generic;

// Written from its callers (040's credential filters and queries, 039's credential pages): a card format, known by
// its id, with its length in bits and its fields.
namespace Lantedor.Sentinel.Credentials
{
    public class CardFormatDefinition
    {
        public CardFormatDefinition()
        {
            Fields = new List<FormatFieldDefinition>();
        }

        public CardFormatDefinition(Guid formatId, string name, int length, IEnumerable<FormatFieldDefinition> fields)
        {
            FormatID = formatId;
            Name = name;
            Length = length;
            Fields = new List<FormatFieldDefinition>(fields);
        }

        public Guid FormatID { get; set; }

        public string Name { get; set; }

        /// <summary>The number of bits on the card (0 for a format that is not Wiegand).</summary>
        public int Length { get; set; }

        public IList<FormatFieldDefinition> Fields { get; private set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>A parity bit of the format as the format holds it (the editor's <see cref="Credentials.ParityCheck"/> frozen).</summary>
        public sealed class ParityCheck
        {
            public ParityCheck(int parityPosition, Credentials.ParityCheck.Type parityType, int priority, string mask)
            {
                ParityPosition = parityPosition;
                ParityType = parityType;
                Priority = priority;
                Mask = mask;
            }

            public int ParityPosition { get; }

            public Credentials.ParityCheck.Type ParityType { get; }

            public int Priority { get; }

            public string Mask { get; }

            /// <summary>The format's parity bit of the editor's one.</summary>
            public static ParityCheck ofMutable(Credentials.ParityCheck parityCheck)
            {
                return new ParityCheck(parityCheck.ParityPosition, parityCheck.ParityType, parityCheck.Priority, parityCheck.Mask);
            }
        }
    }
}
