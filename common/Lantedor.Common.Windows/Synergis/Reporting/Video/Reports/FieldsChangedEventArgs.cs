// Written from its callers in 054.
namespace Lantedor.Synergis.Reporting.Video.Reports
{
    public class FieldsChangedEventArgs : System.EventArgs
    {
    }
}
