/*
 * Checks FormatValidator on a 26-bit Wiegand format of two fields and two parity checks. The valid
 * format gives no error and keeps its ID, type, field masks and odd parity mask through the XML
 * export and import. One badly placed extra field gives four field errors at once. Two faulty
 * parity checks give messages in a fixed order, which BuildStringMessage cuts down to a chosen
 * count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Sentinel.Credentials;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's custom card format editor (WPF, not compiled yet) saves, exports and imports a format only when
    // FormatValidator finds no broken rule; these are the rules and the XML the editor exports, without WPF.
    public class CardFormatRuleTests
    {
        /// <summary>
        /// Character n stands for bit n of the card; the two masks share no bit, and both leave
        /// bits 1 and 26 at 0.
        /// </summary>
        private const string EvenMask = "01111111111110000000000000";
        private const string OddMask = "00000000000001111111111110";

        // 26 bits: even parity at bit 1 over bits 2-13, a facility field in bits 2-9, a number in bits 10-25, odd
        // parity at bit 26 over bits 14-25.
        private static CardFormatDefinition Format(params FormatFieldDefinition[] extraFields)
        {
            var fields = new List<FormatFieldDefinition>
            {
                new WiegandFieldDefinition { Name = "Facility", Mask = "2-9" },
                new WiegandFieldDefinition { Name = "Card number", Mask = "10-25" },
            };
            fields.AddRange(extraFields);
            return new CardFormatDefinition(Guid.NewGuid(), "Badges", "Lobby readers", "{0}-{1}", 26, CardFormatType.Wiegand, fields,
                new[]
                {
                    new CardFormatDefinition.ParityCheck(1, ParityCheck.Type.Even, 1, EvenMask),
                    new CardFormatDefinition.ParityCheck(26, ParityCheck.Type.Odd, 2, OddMask),
                });
        }

        [Fact]
        public void A_valid_format_passes_and_survives_the_XML_export_and_import()
        {
            var format = Format();
            Assert.Empty(FormatValidator.ValidateCardFormat(format));

            var imported = new CardFormatDefinition(CardFormat.Deserialize(format.ToMutableFormat().Serialize()));

            Assert.Equal(format.FormatID, imported.FormatID);
            Assert.Equal(CardFormatType.Wiegand, imported.Type);
            Assert.Equal(new[] { "2-9", "10-25" }, imported.Fields.Cast<WiegandFieldDefinition>().Select(f => f.Mask));
            Assert.Equal(new[] { OddMask }, imported.ParityChecks.Where(p => p.ParityType == ParityCheck.Type.Odd).Select(p => p.Mask));
            Assert.Empty(FormatValidator.ValidateCardFormat(imported));
        }

        [Fact]
        public void A_field_may_not_take_a_parity_bit_another_fields_bits_a_bit_off_the_card_or_its_name()
        {
            // The extra field breaks four rules at once: its name differs from Card number only in
            // case, bits 24-25 belong to Card number, bit 26 is the odd parity bit, and bit 27
            // lies past the 26 bits.
            var errors = FormatValidator.ValidateCardFormat(Format(new WiegandFieldDefinition { Name = "card number", Mask = "24-27" }));

            var messages = errors.Where(e => e.Category == "Field card number").Select(e => e.Message).ToList();
            Assert.Contains("Another field has the same name.", messages);
            Assert.Contains("The field takes a parity bit.", messages);
            Assert.Contains("The field takes bits of another field.", messages);
            Assert.Contains("The field's bits are not all within the format's 26 bits.", messages);
        }

        [Fact]
        public void A_parity_bit_covers_some_bits_but_not_itself_and_its_position_is_its_own()
        {
            var errors = new List<FormatValidator.FormatError>();
            var others = new[] { new ParityCheck(26, ParityCheck.Type.Odd, 2, OddMask) };

            // The mask is a 1, twelve 0s, twelve 1s and a 1, so bit 26 is set and the check covers
            // itself, and the odd check in others already sits at position 26.
            FormatValidator.ValidateParityCheck(new ParityCheck(26, ParityCheck.Type.Even, 1, "1" + OddMask.Substring(1, 24) + "1"), 26, others, errors);
            // Position 27 is past the card, and the four-character mask does not give one
            // character for each of the 26 bits.
            FormatValidator.ValidateParityCheck(new ParityCheck(27, ParityCheck.Type.Even, 1, "0110"), 26, others, errors);

            Assert.Equal(new[]
            {
                "Parity bit 26: The mask covers the parity bit itself.",
                "Parity bit 26: Another parity bit is at the same position.",
                "Parity bit 27: The parity bit is not within the format's 26 bits.",
                "Parity bit 27: The mask is not one 0 or 1 for each of the format's 26 bits.",
            }, errors.Select(e => e.ToString()));
            // With a limit of 2, the first two errors are joined by new lines, and the other 4 - 2
            // = 2 are counted in a last line.
            Assert.Equal(string.Join(Environment.NewLine, errors[0], errors[1], "... and 2 more."), FormatValidator.BuildStringMessage(errors, 2));
        }
    }
}
