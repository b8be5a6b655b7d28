// Written from its callers in 039 (the custom card format editor, its field and parity bit dialogs): the rules a
// custom card format keeps before it is saved or exported. Bits are numbered from 1, most significant first, as the
// fields' masks write them (ExtractionMask); a parity bit's mask has one character per bit of the card, '1' for the
// bits it covers. The messages are this file's own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Lantedor.Sentinel.Credentials
{
    public static class FormatValidator
    {
        /// <summary>A broken rule: what it is about (the format, a field, a parity bit) and what is wrong.</summary>
        public sealed class FormatError
        {
            public FormatError(string category, string message)
            {
                Category = category;
                Message = message;
            }

            public string Category { get; private set; }

            public string Message { get; private set; }

            public override string ToString()
            {
                return Category + ": " + Message;
            }
        }

        /// <summary>Every broken rule of the format; empty when it may be saved.</summary>
        public static List<FormatError> ValidateCardFormat(CardFormatDefinition format)
        {
            var errors = new List<FormatError>();
            const string category = "Card format";
            if (string.IsNullOrWhiteSpace(format.Name))
                errors.Add(new FormatError(category, "The format has no name."));

            switch (format.Type)
            {
                case CardFormatType.Wiegand:
                    if (format.Length < 1)
                        errors.Add(new FormatError(category, "The format has no bits."));
                    var parityPositions = format.ParityChecks.Select(p => p.ParityPosition).ToList();
                    foreach (var field in format.Fields)
                        ValidateField(field, format.Length, parityPositions, format.Fields.Where(f => f != field), errors);
                    var parityChecks = format.ParityChecks.Select(p => new ParityCheck(p.ParityPosition, p.ParityType, p.Priority, p.Mask)).ToList();
                    foreach (var parityCheck in parityChecks)
                        ValidateParityCheck(parityCheck, format.Length, parityChecks.Where(p => p != parityCheck), errors);
                    break;
                case CardFormatType.DelimitedABA:
                    foreach (var field in format.Fields)
                        ValidateField(field, format.Length, Enumerable.Empty<int>(), format.Fields.Where(f => f != field), errors);
                    break;
                default:
                    errors.Add(new FormatError(category, "The format has no type."));
                    break;
            }

            if (format.Fields.All(f => f is ABADelimiterDefinition))
                errors.Add(new FormatError(category, "The format has no field."));
            return errors;
        }

        /// <summary>
        /// Adds the broken rules of a field: it is named, its name is its own, and a Wiegand field's bits are on the
        /// card, not a parity bit and not another field's; an ABA field takes at least one character.
        /// </summary>
        public static void ValidateField(FormatFieldDefinition field, int formatLength, IEnumerable<int> parityBitPositions,
            IEnumerable<FormatFieldDefinition> otherFields, List<FormatError> errors)
        {
            if (field is ABADelimiterDefinition)
                return;

            string category = "Field " + field.Name;
            if (string.IsNullOrWhiteSpace(field.Name))
                errors.Add(new FormatError(category, "The field has no name."));
            else if (otherFields.Any(other => string.Equals(other.Name, field.Name, StringComparison.OrdinalIgnoreCase)))
                errors.Add(new FormatError(category, "Another field has the same name."));

            var wiegand = field as WiegandFieldDefinition;
            if (wiegand != null)
            {
                var bits = ParseMask(wiegand.Mask);
                if (bits == null || bits.Count == 0)
                {
                    errors.Add(new FormatError(category, "The field's mask names no bits."));
                    return;
                }

                if (bits.Any(bit => bit < 1 || bit > formatLength))
                    errors.Add(new FormatError(category, string.Format(CultureInfo.InvariantCulture, "The field's bits are not all within the format's {0} bits.", formatLength)));
                if (bits.Intersect(parityBitPositions).Any())
                    errors.Add(new FormatError(category, "The field takes a parity bit."));
                var otherBits = otherFields.OfType<WiegandFieldDefinition>().SelectMany(other => ParseMask(other.Mask) ?? new List<int>());
                if (bits.Intersect(otherBits).Any())
                    errors.Add(new FormatError(category, "The field takes bits of another field."));
            }

            var delimited = field as DelimitedABAFieldDefinition;
            if (delimited != null && delimited.MaxLength < 1)
                errors.Add(new FormatError(category, "The field takes no character."));
            var sized = field as SizedABAFieldDefinition;
            if (sized != null && sized.FieldLength < 1)
                errors.Add(new FormatError(category, "The field takes no character."));
        }

        /// <summary>
        /// Adds the broken rules of a parity bit: it is on the card, its mask has one character per bit and covers
        /// some bits but not its own, and no other parity bit is at its position.
        /// </summary>
        public static void ValidateParityCheck(ParityCheck parityCheck, int formatLength, IEnumerable<ParityCheck> otherParityChecks, List<FormatError> errors)
        {
            string category = ParityCategory(parityCheck);
            if (parityCheck.ParityPosition < 1 || parityCheck.ParityPosition > formatLength)
                errors.Add(new FormatError(category, string.Format(CultureInfo.InvariantCulture, "The parity bit is not within the format's {0} bits.", formatLength)));

            string mask = parityCheck.Mask ?? string.Empty;
            if (mask.Length != formatLength || mask.Any(c => c != '0' && c != '1'))
                errors.Add(new FormatError(category, string.Format(CultureInfo.InvariantCulture, "The mask is not one 0 or 1 for each of the format's {0} bits.", formatLength)));
            else if (mask.IndexOf('1') < 0)
                errors.Add(new FormatError(category, "The mask covers no bit."));
            else if (parityCheck.ParityPosition >= 1 && parityCheck.ParityPosition <= mask.Length && mask[parityCheck.ParityPosition - 1] == '1')
                errors.Add(new FormatError(category, "The mask covers the parity bit itself."));

            ValidateParityCheckPositionUniqueness(parityCheck, otherParityChecks, errors);
        }

        /// <summary>Adds an error when another parity bit is at the same position.</summary>
        public static void ValidateParityCheckPositionUniqueness(ParityCheck parityCheck, IEnumerable<ParityCheck> otherParityChecks, List<FormatError> errors)
        {
            if (otherParityChecks.Any(other => other.ParityPosition == parityCheck.ParityPosition))
                errors.Add(new FormatError(ParityCategory(parityCheck), "Another parity bit is at the same position."));
        }

        /// <summary>The errors one per line, at most the number given; a last line tells how many more there are.</summary>
        public static string BuildStringMessage(IEnumerable<FormatError> errors, int maxErrors = int.MaxValue)
        {
            var list = errors.ToList();
            var message = new StringBuilder();
            foreach (var error in list.Take(maxErrors))
                message.AppendLine(error.ToString());
            if (list.Count > maxErrors)
                message.AppendLine(string.Format(CultureInfo.InvariantCulture, "... and {0} more.", list.Count - maxErrors));
            return message.ToString().TrimEnd();
        }

        private static string ParityCategory(ParityCheck parityCheck)
        {
            return "Parity bit " + parityCheck.ParityPosition.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The 1-based bits of a field's mask; null when the mask cannot be read.</summary>
        private static List<int> ParseMask(string mask)
        {
            var extraction = new ExtractionMask();
            try
            {
                extraction.Parse(mask);
            }
            catch (FormatException)
            {
                return null;
            }

            return extraction.Positions.Select(position => position + 1).ToList();
        }
    }
}
