// Written from their callers in 049 (enumeration filters of the entity search).
namespace Lantedor.Platform.Windows.Controls.Search.Enumerations
{
    /// <summary>The kinds of people a cardholder search looks for.</summary>
    public enum SearchCardholderTypes
    {
        Cardholder = 0,
        Visitor,
    }

    /// <summary>Whether the searched entities (credentials) are assigned.</summary>
    public enum SearchAssignments
    {
        All = 0,
        Assigned,
        Unassigned,
        // Named by 039's cardholder search, pointed at the members above.
        Yes = Assigned,
        No = Unassigned,
    }

    /// <summary>The kinds of devices a device search looks for.</summary>
    public enum SearchDeviceTypes
    {
        Input = 0,
        Output,
        Reader,
    }
}
