// Written from its callers in 039 (the custom card format editor): how the data of a card of the format is laid out.
namespace Lantedor.Sentinel.Credentials
{
    public enum CardFormatType
    {
        Undefined = 0,

        /// <summary>Bits read from a Wiegand reader; the fields are bit masks (WiegandFieldDefinition).</summary>
        Wiegand,

        /// <summary>Characters of a magnetic stripe, the fields cut at delimiters or by size (the ABA definitions).</summary>
        DelimitedABA,
    }
}
