// The place of a day of the week in its month, as an ordinal coverage gives it (039's access rights tab shows it).
// First to Fourth are the week of the month counted from 0; their numbers are the coverage's own, not the product's.
namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    public enum CoverageOrdinal
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
        Last = 4,
    }
}
