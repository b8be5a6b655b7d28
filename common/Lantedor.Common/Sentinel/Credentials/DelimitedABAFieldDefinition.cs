// Written from its callers in 039 (the custom card format editor): a field of a magnetic-stripe (ABA) card that ends
// at a delimiter.
namespace Lantedor.Sentinel.Credentials
{
    public class DelimitedABAFieldDefinition : FormatFieldDefinition
    {
        /// <summary>The characters that end a field (the one its callers name).</summary>
        public enum Delimiter
        {
            Semicolon,
        }

        /// <summary>The most characters the field takes.</summary>
        public int MaxLength { get; set; }

        public Delimiter FieldDelimiter { get; set; }
    }
}
