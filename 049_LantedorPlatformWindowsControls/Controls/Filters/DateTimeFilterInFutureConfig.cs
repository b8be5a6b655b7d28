// Written from its callers in 040 (the credential manager's expiry date filter).
namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>A date filter whose range starts now and runs forward.</summary>
    public class DateTimeFilterInFutureConfig : DateTimeFilterConfig
    {
        public override bool IsInFuture => true;
    }
}
