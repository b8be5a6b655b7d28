// Written from its callers in 039 (the access rights tab tells an ordinal item's kind by it). Names only: the compiler's values.
namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    /// <summary>How a day of an ordinal coverage is given.</summary>
    public enum CoverageSpecification
    {
        SpecifiedDate,
        SpecifiedDayOfWeek,
    }
}
