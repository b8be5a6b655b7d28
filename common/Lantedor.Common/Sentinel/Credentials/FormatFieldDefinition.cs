// Written from its callers (040's credential criteria, 039's card format editor): one named field of a card format.
namespace Lantedor.Sentinel.Credentials
{
    public class FormatFieldDefinition
    {
        public string Name { get; set; }

        public FormatFieldValue.ValueRepresentation Representation { get; set; }

        /// <summary>True for a field whose value runs through a range of cards (the next card's is one more; 039's manual entry).</summary>
        public bool AcceptsRange { get; set; }

        // Written from 039's custom card format editor.
        /// <summary>The field's place among the format's fields, from 1.</summary>
        public int Order { get; set; }

        /// <summary>True when the field holds the same value on every card: <see cref="FieldFixedValue"/>.</summary>
        public bool Fixed { get; set; }

        public string FieldFixedValue { get; set; }

        /// <summary>The first and last values of a field that runs through a range of cards.</summary>
        public string MinRange { get; set; }

        public string MaxRange { get; set; }
    }
}
