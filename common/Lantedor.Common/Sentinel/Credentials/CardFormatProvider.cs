using System;
using System.Collections.Generic;
using System.Linq;

// Written from its callers (040's merge methods and credential criteria, 039's credential pages): the card formats
// the system knows. Instance knows the keypad PIN and licence plate formats; the system configuration's provider
// adds the formats configured there.
namespace Lantedor.Sentinel.Credentials
{
    public class CardFormatProvider
    {
        private static readonly CardFormatProvider s_instance = new CardFormatProvider(Enumerable.Empty<CardFormatDefinition>());
        private readonly List<CardFormatDefinition> m_items;

        public CardFormatProvider(IEnumerable<CardFormatDefinition> formats)
        {
            m_items = new List<CardFormatDefinition> { CardIdentifierBuilder.PinCardFormatDefinition, CardIdentifierBuilder.PlateCardFormatDefinition };
            m_items.AddRange(formats);
        }

        public static CardFormatProvider Instance { get { return s_instance; } }

        public IEnumerable<CardFormatDefinition> Items { get { return m_items; } }

        /// <summary>The format of that id, or null.</summary>
        public CardFormatDefinition GetCardFormat(Guid formatId)
        {
            return m_items.FirstOrDefault(format => format.FormatID == formatId);
        }

        /// <summary>The formats that decode the card's bits (Wiegand formats of its length whose parity bits hold).</summary>
        public List<CardFormatDefinition> FindCardFormat(System.Collections.BitArray bits)
        {
            return m_items.Where(format => CardFormatDefinition.Decode(format, bits) != null).ToList();
        }

        /// <summary>The one format that decodes the card's bits; null when none or several do.</summary>
        public CardFormatDefinition FindNonAmbiguousCardFormat(System.Collections.BitArray bits)
        {
            var formats = FindCardFormat(bits);
            return formats.Count == 1 ? formats[0] : null;
        }
    }
}
