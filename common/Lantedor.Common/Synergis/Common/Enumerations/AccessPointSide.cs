// Written from its callers (040's door activity and access rule reports): the side of a door an access point is on.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum AccessPointSide
    {
        None = 0,
        In,
        Out,
        // Named by 040's troubleshooter filter.
        Credential,
        Exit,
        // Named by 039.
        Entry,
        Inside,
        Outside,
        // Named by 039 (a door's two sides and an unset side), pointed at the members above.
        Alpha = In,
        Omega = Out,
        A = Alpha,
        B = Omega,
        Undefined = None,
        // Named by 039's door hardware tab (a reader on both sides: its first and its second access point): distinct
        // members only, the compiler's values.
        Both = Outside + 1,
        Both2,
        // Named by 039's area door list: the side a door is entered by.
        Entrance = In,
        // Named by 039's door content builder and access rule drill-down.
        EntrySide = Entry,
        ExitSide = Exit,
        Enter = Entry,
    }
}
