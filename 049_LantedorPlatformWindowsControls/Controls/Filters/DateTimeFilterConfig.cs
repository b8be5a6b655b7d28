// Written from its callers in 040 (the time and attendance report's one-day range, the credential manager's
// expiry range in the future).
using System;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>How a date filter starts and how short its range may be.</summary>
    public class DateTimeFilterConfig
    {
        /// <summary>The shortest range the filter takes.</summary>
        public virtual TimeSpan MinimumOffset => TimeSpan.Zero;

        /// <summary>The length of the range the filter starts with.</summary>
        public virtual TimeSpan InitialOffset => TimeSpan.FromDays(1);

        /// <summary>True when the range lies after now rather than before.</summary>
        public virtual bool IsInFuture => false;
    }
}
