// Written from its callers in 039 (the custom card format editor): a delimiter character between the fields of a
// magnetic-stripe (ABA) card, which holds no value. Its editor wraps it as a delimited field (the delimiter and
// length a delimited field has; its length is none).
namespace Lantedor.Sentinel.Credentials
{
    public class ABADelimiterDefinition : DelimitedABAFieldDefinition
    {
    }
}
