using System;

namespace Lantedor
{
    /// <summary>How a bound of a range holds its value.</summary>
    public enum FieldRangeType
    {
        Inclusive,
        Exclusive,
        GreaterThanOrEqual = Inclusive,
        LessThanOrEqual = Inclusive,
        GreaterThan = Exclusive,
        LessThan = Exclusive,
        // Named by 054.
        ExclusiveEndTime = 1000,
        ExclusiveMaximum,
        InclusiveMinimum,
        InclusiveStartTime,
    }
}
