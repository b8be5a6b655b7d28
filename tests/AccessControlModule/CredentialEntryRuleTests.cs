/*
 * Checks the card-entry rules without any UI. A 26-bit Wiegand format built here decodes a
 * generated card, typed values are checked against a field's digits and bit width, the next card
 * of a range is the value plus one, and a built card survives an XML round trip. Format() and
 * Card() must agree bit for bit: Card sets the same bits, counted from zero, that the format's
 * field masks and parity masks count from one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lantedor.Sentinel.Credentials;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's credential entry (WPF, not compiled yet): the automatic entry decodes a card read at a reader with the
    // system's Wiegand formats; the manual entry checks each field's value, offers the next card of a range, and
    // keeps the credential as the XML its entity stores. These are those rules, without WPF.
    public class CredentialEntryRuleTests
    {
        /// <summary>
        /// One character per card bit. The 1s sit at zero-based indexes 1 to 12 here and 13 to 24
        /// in OddMask, the same ranges Card counts when it sets the parity bits.
        /// </summary>
        private const string EvenMask = "01111111111110000000000000";
        private const string OddMask = "00000000000001111111111110";

        // 26 bits: even parity at bit 1 over bits 2-13, facility in bits 2-9, number in bits 10-25, odd parity at 26.
        private static CardFormatDefinition Format()
        {
            // Masks count from one and include both ends: "2-9" is 8 bits, so Facility tops out at
            // 255, and "10-25" is 16 bits. Only the card number accepts ranges.
            var fields = new List<FormatFieldDefinition>
            {
                new WiegandFieldDefinition { Name = "Facility", Mask = "2-9", Representation = FormatFieldValue.ValueRepresentation.Decimal },
                new WiegandFieldDefinition { Name = "Card number", Mask = "10-25", Representation = FormatFieldValue.ValueRepresentation.Decimal, AcceptsRange = true },
            };
            // Each call makes a fresh Guid and a distinct object, and the ambiguity check below
            // relies on that when it passes two of them.
            return new CardFormatDefinition(Guid.NewGuid(), "Badges", "Lobby readers", "{0}-{1}", 26, CardFormatType.Wiegand, fields,
                new[]
                {
                    new CardFormatDefinition.ParityCheck(1, ParityCheck.Type.Even, 1, EvenMask),
                    new CardFormatDefinition.ParityCheck(26, ParityCheck.Type.Odd, 2, OddMask),
                });
        }

        // The card's 26 bits, first bit first, with both parity bits right.
        private static BitArray Card(int facility, int number)
        {
            var bits = new BitArray(26);
            // Most significant bit first: facility 12 is 00001100, so indexes 5 and 6 are set, and
            // 1001 is 0000001111101001 across indexes 9 to 24.
            for (int i = 0; i < 8; i++)
                bits[1 + i] = (facility & (0x80 >> i)) != 0;
            for (int i = 0; i < 16; i++)
                bits[9 + i] = (number & (0x8000 >> i)) != 0;
            int even = 0, odd = 0;
            for (int i = 1; i <= 12; i++) even += bits[i] ? 1 : 0;
            for (int i = 13; i <= 24; i++) odd += bits[i] ? 1 : 0;
            // For Card(12, 1001) the even half holds two 1s, so index 0 stays false. The odd half
            // holds seven, so index 25 also stays false and the odd total holds.
            bits[0] = even % 2 == 1;
            bits[25] = odd % 2 == 0;
            return bits;
        }

        [Fact]
        public void A_card_read_at_a_reader_is_decoded_by_the_one_format_whose_length_and_parity_it_has()
        {
            var format = Format();
            var read = new TUndecodedWiegand { BitField = Card(12, 1001) };
            Assert.Equal(26u, read.BitLength);

            var fields = CardFormatDefinition.Decode(format, read.BitField);
            Assert.Equal("12", fields["Facility"].Text);
            Assert.Equal("1001", fields["Card number"].Text);
            Assert.Same(format, new CardFormatProvider(new[] { format }).FindNonAmbiguousCardFormat(read.BitField));

            var broken = Card(12, 1001);
            // Index 20 is in the odd half, so its count turns even and the odd check fails.
            broken[20] = !broken[20];
            Assert.Null(CardFormatDefinition.Decode(format, broken));
            // A length other than the format's 26 bits decodes to null, not to an exception.
            Assert.Null(CardFormatDefinition.Decode(format, new BitArray(35)));
            // Two formats with the same length and parity both match, so the provider returns none
            // rather than picking one.
            Assert.Null(new CardFormatProvider(new[] { format, Format() }).FindNonAmbiguousCardFormat(read.BitField));
        }

        [Fact]
        public void A_typed_value_must_be_digits_of_the_field_and_fit_in_its_bits()
        {
            var facility = (WiegandFieldDefinition)Format().Fields[0];
            Assert.Equal("255", facility.MaxValue);
            Assert.Equal("255", FormatFieldValue.FromString(facility, "255").Text);
            Assert.Throws<InvalidFieldValueException>(() => FormatFieldValue.FromString(facility, "256"));
            Assert.Throws<InvalidFieldValueException>(() => FormatFieldValue.FromString(facility, "12a"));
            Assert.Throws<InvalidFieldValueException>(() => FormatFieldValue.FromString(facility, ""));

            // Twelve bits in hexadecimal top out at FFF, so "1000" (4096) is one past the maximum.
            var hex = new WiegandFieldDefinition { Name = "Id", Mask = "1-12", Representation = FormatFieldValue.ValueRepresentation.Hexadecimal };
            Assert.Equal("FFF", hex.MaxValue);
            Assert.Throws<InvalidFieldValueException>(() => FormatFieldValue.FromString(hex, "1000"));
            // 255 needs three decimal digits, so an 8-bit decimal field allows three characters.
            Assert.Equal(3, FormatFieldValue.GetMaximumAllowableCharacters(FormatFieldValue.ValueRepresentation.Decimal, 8));
        }

        [Fact]
        public void The_next_card_of_a_range_is_one_more_in_the_fields_representation()
        {
            // Each result may grow past the old width: 999 becomes 1000 and FF (255) becomes 100
            // (256). The bit string keeps its four characters: 0011 becomes 0100.
            Assert.Equal("1000", FormatFieldValue.Increment(new FormatFieldValue(FormatFieldValue.ValueRepresentation.Decimal, "999")).Text);
            Assert.Equal("100", FormatFieldValue.Increment(new FormatFieldValue(FormatFieldValue.ValueRepresentation.Hexadecimal, "FF")).Text);
            Assert.Equal("0100", FormatFieldValue.Increment(new FormatFieldValue(FormatFieldValue.ValueRepresentation.DisplayableBits, "0011")).Text);
        }

        [Fact]
        public void A_typed_card_is_stored_as_XML_that_reads_back_to_the_same_card_once_every_field_has_a_value()
        {
            var builder = new CardIdentifierBuilder(Format(), null);
            builder.SetField("Facility", new FormatFieldValue(FormatFieldValue.ValueRepresentation.Decimal, "12"));
            // The credential is refused while any field still lacks a value.
            Assert.Throws<InvalidFieldValueException>(() => builder.GetCredential());

            // The leading zero is not kept: UniqueID comes back as 12:1001.
            builder.SetField("Card number", new FormatFieldValue(FormatFieldValue.ValueRepresentation.Decimal, "01001"));
            string xml = TCredentialUtils.GetXml(builder.GetCredential());
            var read = TCredentialUtils.BuildFromXml(xml, Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType.Card);
            Assert.Equal("12:1001", read.UniqueID);
            Assert.Equal("Badges", TCredentialUtils.GetCredentialFormatName(read, CardFormatProvider.Instance));

            // Non-card credentials take the same XML route, and the plate keeps its text, space
            // included.
            var plate = TCredentialUtils.BuildFromXml(TCredentialUtils.GetXml(new LicensePlateCredential("ABC 123")),
                Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType.LicensePlate);
            Assert.Equal("ABC 123", plate.UniqueID);
        }
    }
}
