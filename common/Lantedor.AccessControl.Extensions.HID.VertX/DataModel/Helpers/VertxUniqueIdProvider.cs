namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Helpers
{
    /// <summary>The logical ids the IO linker gives the points of a unit.</summary>
    public class VertxUniqueIdProvider
    {
        /// <summary>Maintenance mode of an output: one logical input for each output of each interface.</summary>
        public uint GetMaintenanceModeLogicalId(uint interfaceId, uint outputIndex)
        {
            return 0x4000u + interfaceId * 16u + outputIndex;
        }
    }
}
