// Written from its caller in 054 (the temporary video permission dialog names the range of a sequence it grants in
// this namespace): the platform's time range.
using System;

namespace Lantedor.Epsilon.Common
{
    public class DateTimeRange : Lantedor.DateTimeRange
    {
        public DateTimeRange(DateTime startTime, DateTime endTime) : base(startTime, endTime)
        {
        }
    }
}
