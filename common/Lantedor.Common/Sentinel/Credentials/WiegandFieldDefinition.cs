// Written from its callers (040's credential criteria, 039's card format editor): a field held in some bits of a
// Wiegand card; its mask names those bits (see ExtractionMask).
namespace Lantedor.Sentinel.Credentials
{
    public class WiegandFieldDefinition : FormatFieldDefinition
    {
        public string Mask { get; set; }
    }
}
