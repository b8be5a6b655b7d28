// Written from its callers: the yes/no enumeration filters of 040's visitor reports (mandatory escort).
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>An answer offered in an enumeration filter.</summary>
    public enum AskYesNo
    {
        No = 0,
        Yes,
    }
}
