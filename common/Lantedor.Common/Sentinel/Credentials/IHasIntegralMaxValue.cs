// Written from its callers (039's manual credential entry bounds a field's input by it): a card format field whose
// value has a largest number.
namespace Lantedor.Sentinel.Credentials
{
    public interface IHasIntegralMaxValue
    {
        /// <summary>The largest value, written in the field's representation.</summary>
        string MaxValue { get; }
    }
}
