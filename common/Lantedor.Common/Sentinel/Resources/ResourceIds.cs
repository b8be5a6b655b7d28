// The resource ids 039's VertX input editor reads its messages by (TLanguage, as numbers); the numbers and texts are
// not in the checkout: names only, the compiler's values.
namespace Lantedor.Sentinel.Resources
{
    public static class ResourceIds
    {
        public enum LocalizationIds
        {
            debounceValueError,
            debounceValueErrorMsg,
        }

        public enum AccessControlEnum
        {
            TestResult_Error,
        }
    }
}
