// Written from its callers in 039 (the custom card format editor): a delimiter character between the fields of a
// magnetic-stripe (ABA) card, which holds no value.
namespace Lantedor.Sentinel.Credentials
{
    public class ABADelimiterDefinition : FormatFieldDefinition
    {
    }
}
