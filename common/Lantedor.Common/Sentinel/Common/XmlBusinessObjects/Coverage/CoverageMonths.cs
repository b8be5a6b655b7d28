// The months an ordinal coverage applies in (039's access rights tab shows them): one bit per month, January first.
using System;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage
{
    [Flags]
    public enum CoverageMonths
    {
        None = 0,
        January = 1 << 0,
        February = 1 << 1,
        March = 1 << 2,
        April = 1 << 3,
        May = 1 << 4,
        June = 1 << 5,
        July = 1 << 6,
        August = 1 << 7,
        September = 1 << 8,
        October = 1 << 9,
        November = 1 << 10,
        December = 1 << 11,
        All = (1 << 12) - 1,
    }
}
