// Written from its caller in 054 (the initial configuration's recording schedules): how a schedule's coverage is laid
// out. Only the name 054 uses; the number is not the product's.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum CoverageType
    {
        /// <summary>The coverage says itself how it is laid out (the serialized coverage of a new schedule).</summary>
        Undefined = 0,
        // Named by 039's access rights tab (the kinds of coverage it draws or lists): the compiler's values.
        Daily,
        Weekly,
        Specific,
        Ordinal,
    }
}
