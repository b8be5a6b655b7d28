using System;
using System.Collections.Generic;

// Written from its caller (040's credential criteria, whose QueryString the credential reports send): the SQL LIKE
// pattern that matches a card's bits ('0'/'1', first bit first) when some fields of its format hold given values.
namespace Lantedor.Sentinel.Credentials
{
    public static class CardFormatFieldFilter
    {
        public class Constraint
        {
            public WiegandFieldDefinition Field { get; set; }

            public FormatFieldValue Value { get; set; }
        }

        /// <summary>
        /// A pattern of <paramref name="length"/> characters: '_' for a bit no constraint covers, else the bit of the
        /// constraint's value that falls there (the field's bits in mask order, most significant first). A value
        /// wider than its field is refused.
        /// </summary>
        public static string BuildSqlLikePattern(int length, IEnumerable<Constraint> constraints)
        {
            var pattern = new string('_', length).ToCharArray();
            foreach (var constraint in constraints)
            {
                var mask = new ExtractionMask();
                mask.Parse(constraint.Field.Mask);
                ulong value = constraint.Value.ToNumber();
                if (mask.Length < 64 && (value >> mask.Length) != 0)
                    throw new ArgumentOutOfRangeException("constraints", "The value of " + constraint.Field.Name + " does not fit in its " + mask.Length + " bits.");
                for (int i = 0; i < mask.Length; i++)
                {
                    int position = mask.Positions[i];
                    if (position >= length)
                        throw new ArgumentOutOfRangeException("constraints", "The field " + constraint.Field.Name + " lies past the card's " + length + " bits.");
                    int shift = mask.Length - 1 - i;
                    pattern[position] = shift < 64 && ((value >> shift) & 1) == 1 ? '1' : '0';
                }
            }
            return new string(pattern);
        }
    }
}
