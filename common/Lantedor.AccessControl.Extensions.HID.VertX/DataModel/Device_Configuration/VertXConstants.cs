namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration
{
    /// <summary>Constants of the VertX layer.</summary>
    public static class VertXConstants
    {
        /// <summary>What a synchronization pushes.</summary>
        public enum SynchronizationTypes
        {
            Configuration,
            Database,
        }
    }
}
