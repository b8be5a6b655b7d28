// Written from its callers (040's credential criteria, 039's card format editor): a field held in some bits of a
// Wiegand card; its mask names those bits (see ExtractionMask).
namespace Lantedor.Sentinel.Credentials
{
    public class WiegandFieldDefinition : FormatFieldDefinition, IHasIntegralMaxValue
    {
        public string Mask { get; set; }

        /// <summary>The bits the mask names (039's manual entry bounds the field's input by their count).</summary>
        public ExtractionMask FieldMask
        {
            get
            {
                var mask = new ExtractionMask();
                mask.Parse(Mask);
                return mask;
            }
        }

        /// <summary>All the field's bits set, in the field's representation.</summary>
        public string MaxValue
        {
            get
            {
                int bits = FieldMask.Length;
                return Representation == FormatFieldValue.ValueRepresentation.DisplayableBits
                    ? new string('1', bits)
                    : FormatFieldValue.Format(Representation, System.Numerics.BigInteger.Pow(2, bits) - 1);
            }
        }
    }
}
