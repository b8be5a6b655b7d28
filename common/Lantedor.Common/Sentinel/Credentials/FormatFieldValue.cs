using System;
using System.Globalization;

// Written from its callers (040's credential filters and queries, 039's card format editor): the value of one field
// of a card format, as entered, in the representation the field is shown in.
namespace Lantedor.Sentinel.Credentials
{
    public class FormatFieldValue
    {
        public enum ValueRepresentation
        {
            Decimal,
            Hexadecimal,
            TextualData,
        }

        public FormatFieldValue(ValueRepresentation representation, string text)
        {
            Representation = representation;
            Text = text ?? string.Empty;
        }

        public ValueRepresentation Representation { get; private set; }

        public string Text { get; private set; }

        /// <summary>The value as a number: decimal or hexadecimal digits, or the text's bytes (first byte highest).</summary>
        public ulong ToNumber()
        {
            switch (Representation)
            {
                case ValueRepresentation.Decimal:
                    return ulong.Parse(Text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture);
                case ValueRepresentation.Hexadecimal:
                    return ulong.Parse(Text.Trim(), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
                default:
                    ulong value = 0;
                    foreach (char c in Text)
                        value = (value << 8) | (byte)c;
                    return value;
            }
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
