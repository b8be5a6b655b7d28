using System;
using System.Globalization;
using System.Linq;
using System.Numerics;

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
            // Named by 039's manual credential entry: a field typed in decimal digits (the member above), and one
            // shown as its bits (0 and 1, most significant first).
            PositiveInteger = Decimal,
            DisplayableBits = TextualData + 1,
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

        /// <summary>The largest value a field of that many bits holds, written in the representation (decimal, or hexadecimal in capitals).</summary>
        public static string GetMaximumNumberFromBits(ValueRepresentation representation, int bits)
        {
            var maximum = (BigInteger.One << bits) - 1;
            if (representation != ValueRepresentation.Hexadecimal)
                return maximum.ToString(CultureInfo.InvariantCulture);
            var hex = maximum.ToString("X", CultureInfo.InvariantCulture).TrimStart('0');
            return hex.Length == 0 ? "0" : hex;
        }

        /// <summary>The text without its blanks and leading zeros; a text of zeros only gives "0".</summary>
        public static string TrimAndRemoveLeadingZeros(string text)
        {
            var trimmed = (text ?? string.Empty).Trim();
            if (trimmed.Length == 0)
                return trimmed;
            var digits = trimmed.TrimStart('0');
            return digits.Length == 0 ? "0" : digits;
        }

        public override string ToString()
        {
            return Text;
        }

        // The rules of a field's value as 039's manual credential entry applies them.
        /// <summary>True for text of decimal digits only (what may be typed in a decimal field).</summary>
        public static bool IsValidPositiveInteger(string text)
        {
            return !string.IsNullOrEmpty(text) && text.All(c => c >= '0' && c <= '9');
        }

        /// <summary>True for text of hexadecimal digits only.</summary>
        public static bool IsValidHexadecimalNumber(string text)
        {
            return !string.IsNullOrEmpty(text) && text.All(Uri.IsHexDigit);
        }

        /// <summary>True for the representations a field's value is a number in (decimal, hexadecimal).</summary>
        public static bool IsNumericalRepresentation(ValueRepresentation representation)
        {
            return representation == ValueRepresentation.Decimal || representation == ValueRepresentation.Hexadecimal;
        }

        /// <summary>The most characters a value of that many bits takes in the representation.</summary>
        public static int GetMaximumAllowableCharacters(ValueRepresentation representation, int bitLength)
        {
            if (bitLength <= 0)
                return 0;
            switch (representation)
            {
                case ValueRepresentation.Decimal:
                    return (BigInteger.Pow(2, bitLength) - 1).ToString(CultureInfo.InvariantCulture).Length;
                case ValueRepresentation.Hexadecimal:
                    return (bitLength + 3) / 4;
                case ValueRepresentation.DisplayableBits:
                    return bitLength;
                default:
                    return (bitLength + 7) / 8;
            }
        }

        /// <summary>
        /// The value of the field the text gives: digits of the field's representation, no more than the field's maximum
        /// (a Wiegand field's bits); InvalidFieldValueException otherwise.
        /// </summary>
        public static FormatFieldValue FromString(FormatFieldDefinition definition, string text)
        {
            if (string.IsNullOrEmpty(text))
                throw new InvalidFieldValueException(definition.Name, text);
            bool valid;
            switch (definition.Representation)
            {
                case ValueRepresentation.Decimal:
                    valid = IsValidPositiveInteger(text);
                    break;
                case ValueRepresentation.Hexadecimal:
                    valid = IsValidHexadecimalNumber(text);
                    break;
                case ValueRepresentation.DisplayableBits:
                    valid = text.All(c => c == '0' || c == '1');
                    break;
                default:
                    valid = true;
                    break;
            }
            var maximum = definition as IHasIntegralMaxValue;
            if (valid && maximum != null && IsNumericalRepresentation(definition.Representation))
                valid = Parse(definition.Representation, text) <= Parse(definition.Representation, maximum.MaxValue);
            if (valid && maximum != null && definition.Representation == ValueRepresentation.DisplayableBits)
                valid = text.Length <= maximum.MaxValue.Length;
            if (!valid)
                throw new InvalidFieldValueException(definition.Name, text);
            return new FormatFieldValue(definition.Representation, text);
        }

        /// <summary>The next value (the next card of a range), in the same representation; a text value stays as it is.</summary>
        public static FormatFieldValue Increment(FormatFieldValue value)
        {
            switch (value.Representation)
            {
                case ValueRepresentation.Decimal:
                    return new FormatFieldValue(value.Representation, (Parse(value.Representation, value.Text) + 1).ToString(CultureInfo.InvariantCulture));
                case ValueRepresentation.Hexadecimal:
                    return new FormatFieldValue(value.Representation, Format(value.Representation, Parse(value.Representation, value.Text) + 1));
                case ValueRepresentation.DisplayableBits:
                    string bits = Format(value.Representation, Parse(value.Representation, value.Text) + 1);
                    return new FormatFieldValue(value.Representation, bits.PadLeft(value.Text.Length, '0'));
                default:
                    return value;
            }
        }

        /// <summary>The number the digits give in the (numerical or bits) representation.</summary>
        internal static BigInteger Parse(ValueRepresentation representation, string text)
        {
            var value = BigInteger.Zero;
            int radix = representation == ValueRepresentation.Hexadecimal ? 16 : representation == ValueRepresentation.DisplayableBits ? 2 : 10;
            foreach (char c in text.Trim())
                value = value * radix + Convert.ToInt32(c.ToString(), 16);
            return value;
        }

        /// <summary>The number in the representation's digits (upper-case hexadecimal; bits with no leading zeros).</summary>
        internal static string Format(ValueRepresentation representation, BigInteger value)
        {
            if (representation == ValueRepresentation.Decimal)
                return value.ToString(CultureInfo.InvariantCulture);
            int radix = representation == ValueRepresentation.Hexadecimal ? 16 : 2;
            if (value.IsZero)
                return "0";
            var digits = new System.Text.StringBuilder();
            for (; !value.IsZero; value /= radix)
                digits.Insert(0, "0123456789ABCDEF"[(int)(value % radix)]);
            return digits.ToString();
        }
    }
}
