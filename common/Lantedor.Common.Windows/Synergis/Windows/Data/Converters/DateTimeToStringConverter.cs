// Written from its callers in 054.
namespace Lantedor.Synergis.Windows.Data.Converters
{
    public class DateTimeToStringConverter
    {
    }
}
