// Written from its callers in 039 (the custom card format editor): a field of a magnetic-stripe (ABA) card that takes
// a fixed number of characters.
namespace Lantedor.Sentinel.Credentials
{
    public class SizedABAFieldDefinition : FormatFieldDefinition
    {
        public int FieldLength { get; set; }
    }
}
