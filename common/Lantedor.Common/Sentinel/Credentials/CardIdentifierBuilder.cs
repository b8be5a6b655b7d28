using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

// Written from its callers (040's credential criteria and reports, 039's manual credential entry): a card format
// with the values given to its fields. Serialize writes both (the format in full, so that a saved filter reads back
// without the system's list of formats); the keypad PIN and licence plate formats read back as the shared
// definitions below, which the reports compare by reference.
namespace Lantedor.Sentinel.Credentials
{
    public class CardIdentifierBuilder : ICloneable, Lantedor.AccessControl.Credentials.ICredential
    {
        public static readonly CardFormatDefinition PinCardFormatDefinition = new CardFormatDefinition(
            new Guid("5c1f0a9e-7d44-4c55-9a3b-0f6c2d8e41a1"), "PIN", 0,
            new[] { new FormatFieldDefinition { Name = "PIN", Representation = FormatFieldValue.ValueRepresentation.Decimal } });

        public static readonly CardFormatDefinition PlateCardFormatDefinition = new CardFormatDefinition(
            new Guid("a8d3e6b2-1f57-4e0c-b9a4-6e2f7c1d5b38"), "Plate", 0,
            new[] { new FormatFieldDefinition { Name = Resources.TLanguage.GetString((int)Common.Enumerations.CommunStringID.CommunLicensePlateString), Representation = FormatFieldValue.ValueRepresentation.TextualData } });

        public CardIdentifierBuilder(CardFormatDefinition definition, IDictionary<string, FormatFieldValue> values)
        {
            Definition = definition;
            Values = values == null ? new Dictionary<string, FormatFieldValue>() : new Dictionary<string, FormatFieldValue>(values);
        }

        public CardFormatDefinition Definition { get; private set; }

        public IDictionary<string, FormatFieldValue> Values { get; private set; }

        public object Clone()
        {
            return new CardIdentifierBuilder(Definition, Values);
        }

        public string Serialize()
        {
            var card = new XElement("Card",
                new XAttribute("Format", Definition.FormatID),
                new XAttribute("Name", Definition.Name ?? string.Empty),
                new XAttribute("Length", Definition.Length));
            foreach (var field in Definition.Fields)
            {
                var element = new XElement("Field", new XAttribute("Name", field.Name), new XAttribute("Representation", field.Representation));
                var wiegand = field as WiegandFieldDefinition;
                if (wiegand != null)
                    element.Add(new XAttribute("Mask", wiegand.Mask ?? string.Empty));
                FormatFieldValue value;
                if (Values.TryGetValue(field.Name, out value))
                    element.Add(new XAttribute("Value", value.Text), new XAttribute("ValueRepresentation", value.Representation));
                card.Add(element);
            }
            return card.ToString(SaveOptions.DisableFormatting);
        }

        public static CardIdentifierBuilder Deserialize(string text)
        {
            var card = XElement.Parse(text);
            var formatId = (Guid)card.Attribute("Format");
            var values = new Dictionary<string, FormatFieldValue>();
            var fields = new List<FormatFieldDefinition>();
            foreach (var element in card.Elements("Field"))
            {
                var mask = element.Attribute("Mask");
                var field = mask != null ? new WiegandFieldDefinition { Mask = mask.Value } : new FormatFieldDefinition();
                field.Name = (string)element.Attribute("Name");
                field.Representation = ParseRepresentation((string)element.Attribute("Representation"));
                fields.Add(field);
                var value = element.Attribute("Value");
                if (value != null)
                    values[field.Name] = new FormatFieldValue(ParseRepresentation((string)element.Attribute("ValueRepresentation")), value.Value);
            }
            var definition = new[] { PinCardFormatDefinition, PlateCardFormatDefinition }.FirstOrDefault(known => known.FormatID == formatId)
                ?? new CardFormatDefinition(formatId, (string)card.Attribute("Name"), int.Parse((string)card.Attribute("Length"), CultureInfo.InvariantCulture), fields);
            return new CardIdentifierBuilder(definition, values);
        }

        /// <summary>Gives the field its value (039's manual entry, as the user types it).</summary>
        public void SetField(string fieldName, FormatFieldValue value)
        {
            Values[fieldName] = value;
        }

        /// <summary>
        /// The card's id as units know it: the values of the format's fields in their order, separated by ':'
        /// ("facility:card"), a number in decimal; a field with no value yet gives an empty part.
        /// </summary>
        public string GetUniqueId()
        {
            return string.Join(":", Definition.GetDisplayableFields().Select(field =>
            {
                FormatFieldValue value;
                if (!Values.TryGetValue(field.Name, out value))
                    return string.Empty;
                return FormatFieldValue.IsNumericalRepresentation(value.Representation)
                    ? FormatFieldValue.Parse(value.Representation, value.Text).ToString(CultureInfo.InvariantCulture)
                    : value.Text;
            }));
        }

        public string UniqueID => GetUniqueId();

        /// <summary>The card's id (what a credential's code is shown as).</summary>
        public override string ToString()
        {
            return GetUniqueId();
        }

        /// <summary>The card credential of the format and values (a copy); InvalidFieldValueException when a field has no value.</summary>
        public Lantedor.AccessControl.Credentials.ICredential GetCredential()
        {
            foreach (var field in Definition.GetDisplayableFields())
                if (!Values.ContainsKey(field.Name))
                    throw new InvalidFieldValueException(field.Name, null);
            return (CardIdentifierBuilder)Clone();
        }

        private static FormatFieldValue.ValueRepresentation ParseRepresentation(string text)
        {
            return (FormatFieldValue.ValueRepresentation)Enum.Parse(typeof(FormatFieldValue.ValueRepresentation), text);
        }

        /// <summary>A card of a card format.</summary>
        public Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType CredentialType => Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType.Card;
    }
}
