// Written from its callers (040's credential criteria, 039's card format editor): one named field of a card format.
namespace Lantedor.Sentinel.Credentials
{
    public class FormatFieldDefinition
    {
        public string Name { get; set; }

        public FormatFieldValue.ValueRepresentation Representation { get; set; }

        /// <summary>True for a field whose value runs through a range of cards (the next card's is one more; 039's manual entry).</summary>
        public bool AcceptsRange { get; set; }
    }
}
