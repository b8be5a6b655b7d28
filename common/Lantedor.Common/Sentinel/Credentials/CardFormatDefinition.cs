using System;
using System.Collections.Generic;
using System.Linq;

// Written from its callers (040's credential filters and queries, 039's credential pages): a card format, known by
// its id, with its length in bits and its fields.
namespace Lantedor.Sentinel.Credentials
{
    public class CardFormatDefinition
    {
        public CardFormatDefinition()
        {
            Fields = new List<FormatFieldDefinition>();
            ParityChecks = new List<ParityCheck>();
        }

        public CardFormatDefinition(Guid formatId, string name, int length, IEnumerable<FormatFieldDefinition> fields)
        {
            FormatID = formatId;
            Name = name;
            Length = length;
            Fields = new List<FormatFieldDefinition>(fields);
            ParityChecks = new List<ParityCheck>();
        }

        /// <summary>A format as the custom card format editor builds it (039).</summary>
        public CardFormatDefinition(Guid formatId, string name, string description, string formatString, int length, CardFormatType type,
            IEnumerable<FormatFieldDefinition> fields, IEnumerable<ParityCheck> parityChecks)
            : this(formatId, name, length, fields)
        {
            Description = description;
            FormatString = formatString;
            Type = type;
            ParityChecks = new List<ParityCheck>(parityChecks);
        }

        /// <summary>The format a <see cref="CardFormat"/> (an imported or stored one) describes.</summary>
        public CardFormatDefinition(CardFormat format)
            : this(format.FormatID, format.Name, format.Description, format.FormatString, format.Length, format.Type, format.Fields,
                format.ParityChecks.ConvertAll(ParityCheck.ofMutable))
        {
        }

        public Guid FormatID { get; set; }

        public string Name { get; set; }

        /// <summary>The number of bits on the card (0 for a format that is not Wiegand).</summary>
        public int Length { get; set; }

        public IList<FormatFieldDefinition> Fields { get; private set; }

        public string Description { get; set; }

        /// <summary>How the card's identifier is written from the fields' values.</summary>
        public string FormatString { get; set; }

        public CardFormatType Type { get; set; }

        /// <summary>The parity bits of a Wiegand format.</summary>
        public IList<ParityCheck> ParityChecks { get; private set; }

        /// <summary>The format in the form that is exported and imported as XML.</summary>
        public CardFormat ToMutableFormat()
        {
            var format = new CardFormat
            {
                FormatID = FormatID,
                Name = Name,
                Description = Description,
                FormatString = FormatString,
                Length = Length,
                Type = Type,
            };
            format.Fields.AddRange(Fields);
            foreach (var parityCheck in ParityChecks)
                format.ParityChecks.Add(new Credentials.ParityCheck(parityCheck.ParityPosition, parityCheck.ParityType, parityCheck.Priority, parityCheck.Mask));
            return format;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>The fields a value is given to (an ABA delimiter holds none), in the format's order.</summary>
        public IEnumerable<FormatFieldDefinition> GetDisplayableFields()
        {
            foreach (var field in Fields)
                if (!(field is ABADelimiterDefinition))
                    yield return field;
        }

        /// <summary>
        /// The values of the Wiegand format's fields on the card's bits (the first bit first); null when the card has
        /// another length than the format or a parity bit of the format does not hold.
        /// </summary>
        public static IDictionary<string, FormatFieldValue> Decode(CardFormatDefinition format, System.Collections.BitArray bits)
        {
            if (format == null || bits == null || format.Length <= 0 || bits.Length != format.Length)
                return null;
            foreach (var parityCheck in format.ParityChecks)
            {
                if (parityCheck.ParityPosition < 1 || parityCheck.ParityPosition > bits.Length)
                    return null;
                int ones = bits[parityCheck.ParityPosition - 1] ? 1 : 0;
                string mask = parityCheck.Mask ?? string.Empty;
                for (int i = 0; i < mask.Length && i < bits.Length; i++)
                    if (mask[i] == '1' && bits[i])
                        ones++;
                if ((ones % 2 == 0) != (parityCheck.ParityType == Credentials.ParityCheck.Type.Even))
                    return null;
            }
            var values = new Dictionary<string, FormatFieldValue>();
            foreach (var field in format.Fields)
            {
                var wiegand = field as WiegandFieldDefinition;
                if (wiegand == null)
                    continue;
                var positions = wiegand.FieldMask.Positions;
                if (positions.Count == 0 || positions[positions.Count - 1] >= bits.Length || positions.Any(p => p >= bits.Length))
                    return null;
                var number = System.Numerics.BigInteger.Zero;
                var text = new System.Text.StringBuilder();
                foreach (int position in positions)
                {
                    number = number * 2 + (bits[position] ? 1 : 0);
                    text.Append(bits[position] ? '1' : '0');
                }
                values[field.Name] = new FormatFieldValue(field.Representation,
                    field.Representation == FormatFieldValue.ValueRepresentation.DisplayableBits ? text.ToString() : FormatFieldValue.Format(field.Representation, number));
            }
            return values;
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

            /// <summary>The editor's parity bit of this one (039's card format editor).</summary>
            public Credentials.ParityCheck toMutable()
            {
                return new Credentials.ParityCheck(ParityPosition, ParityType, Priority, Mask);
            }

            /// <summary>The format's parity bit of the editor's one.</summary>
            public static ParityCheck ofMutable(Credentials.ParityCheck parityCheck)
            {
                return new ParityCheck(parityCheck.ParityPosition, parityCheck.ParityType, parityCheck.Priority, parityCheck.Mask);
            }
        }
    }
}
