using Lantedor.Sentinel.Credentials;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's custom card field editor (WPF, not compiled yet): a Wiegand field's range tooltip is 0 to the largest value
    // its mask's bits hold, in the field's representation, and a fixed value is kept without blanks and leading zeros.
    public class CardFieldEditorRuleTests
    {
        [Fact]
        public void A_fields_range_and_fixed_value_follow_its_bits_and_representation()
        {
            var mask = new ExtractionMask();
            mask.Parse("10-25");
            Assert.Equal("65535", FormatFieldValue.GetMaximumNumberFromBits(FormatFieldValue.ValueRepresentation.Decimal, mask.Length));
            Assert.Equal("FFFF", FormatFieldValue.GetMaximumNumberFromBits(FormatFieldValue.ValueRepresentation.Hexadecimal, mask.Length));
            Assert.Equal("1", FormatFieldValue.GetMaximumNumberFromBits(FormatFieldValue.ValueRepresentation.Decimal, 1));

            Assert.Equal("120", FormatFieldValue.TrimAndRemoveLeadingZeros(" 000120 "));
            Assert.Equal("0", FormatFieldValue.TrimAndRemoveLeadingZeros("000"));
            Assert.Equal(string.Empty, FormatFieldValue.TrimAndRemoveLeadingZeros("  "));
        }
    }
}
