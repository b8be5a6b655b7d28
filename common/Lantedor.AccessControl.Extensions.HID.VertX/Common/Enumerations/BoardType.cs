namespace Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations
{
    /// <summary>The kind of a VertX board: a gateway (controller) or an interface module on its RS-485 chains.</summary>
    public enum BoardType
    {
        Unknown,
        Interface,
        VertX100,
        VertX300,
        V100,
        V1000,
        V2000,
        EH400,
        EdgeEvo,
        Gateway,
        CC,
        SIO,
        RM,
        R2,
        // Named by 039 (the VertX device editors).
        V200,
        V300,
        Edge,
        V100_3_1,
        // Named by 039's VertX output editor (the Edge boards' outputs); the compiler's value.
        MiFare,
    }
}
