/*
 * Checks FormatValidator and the XML round trip on a delimited ABA format of two data fields split
 * by a delimiter. The valid format keeps each field's type and order through Serialize and
 * Deserialize and shows only its named fields. A zero-length field and a format of delimiters only
 * each give their own error. A sized field saved through the editor's wrapper reopens as not
 * fixed.
 */
using System;
using System.Linq;
using Lantedor.Epsilon.ModuleAccessControl.Dialogs;
using Lantedor.Sentinel.Credentials;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's custom card format editor on a magnetic-stripe (delimited ABA) format: its delimiter is edited as a
    // delimited field that takes no character, yet stays a delimiter through the rules and the XML export and import.
    public class AbaCardFormatRuleTests
    {
        /// <summary>
        /// Site (up to 4 characters), the delimiter and Id are ordered 1 to 3, with no parity
        /// checks; an idLength of 0 gives the zero-length Id that the second test needs.
        /// </summary>
        private static CardFormatDefinition Format(int idLength)
        {
            return new CardFormatDefinition(Guid.NewGuid(), "Stripe", "Parking cards", "{0}", 0, CardFormatType.DelimitedABA,
                new FormatFieldDefinition[]
                {
                    new DelimitedABAFieldDefinition { Name = "Site", MaxLength = 4, Order = 1 },
                    new ABADelimiterDefinition { Order = 2 },
                    new DelimitedABAFieldDefinition { Name = "Id", MaxLength = idLength, Order = 3 },
                },
                new CardFormatDefinition.ParityCheck[0]);
        }

        [Fact]
        public void A_delimiter_needs_no_character_and_stays_a_delimiter_through_export_and_import()
        {
            var format = Format(10);
            Assert.Empty(FormatValidator.ValidateCardFormat(format));

            // Follows the editor's export and then import: to the mutable form, to XML, back
            // again, and wrapped in a new definition.
            var imported = new CardFormatDefinition(CardFormat.Deserialize(format.ToMutableFormat().Serialize()));

            Assert.Equal(new[] { typeof(DelimitedABAFieldDefinition), typeof(ABADelimiterDefinition), typeof(DelimitedABAFieldDefinition) },
                imported.Fields.Select(f => f.GetType()));
            // The delimiter must not be listed as displayable, so only the two named fields
            // appear.
            Assert.Equal(new[] { "Site", "Id" }, imported.GetDisplayableFields().Select(f => f.Name));
            Assert.Empty(FormatValidator.ValidateCardFormat(imported));
        }

        [Fact]
        public void A_field_that_takes_no_character_or_a_format_of_delimiters_only_is_refused()
        {
            Assert.Contains(FormatValidator.ValidateCardFormat(Format(0)), e => e.Category == "Field Id" && e.Message == "The field takes no character.");

            var delimitersOnly = new CardFormatDefinition(Guid.NewGuid(), "Stripe", "", "", 0, CardFormatType.DelimitedABA,
                new FormatFieldDefinition[] { new ABADelimiterDefinition() }, new CardFormatDefinition.ParityCheck[0]);
            Assert.Contains(FormatValidator.ValidateCardFormat(delimitersOnly), e => e.Message == "The format has no field.");
        }

        [Fact]
        public void A_variable_length_field_stays_variable_once_the_editor_saved_it()
        {
            // The field is saved through one wrapper and reopened through a new one; the wrapper's
            // Fixed and the definition's Fixed must both stay false.
            var field = new SizedABAFieldDefinition { Name = "Id", FieldLength = 8, Order = 1, FieldFixedValue = "", MinRange = "", MaxRange = "" };
            var saved = (SizedABAFieldDefinition)new SizedABAFieldWrapper(field).GetFormatField();

            var reopened = new SizedABAFieldWrapper(saved);

            Assert.False(reopened.Fixed || reopened.Definition.Fixed);
        }
    }
}
