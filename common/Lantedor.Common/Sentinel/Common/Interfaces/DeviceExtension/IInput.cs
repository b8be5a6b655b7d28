namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>An input that a unit reports.</summary>
    public interface IInput
    {
        string UniqueID { get; }

        // Read by 039's device helper and input settings.
        /// <summary>True when the input's contact is open at rest.</summary>
        bool NormallyOpen { get; set; }

        ESupervisedInput Supervised { get; set; }
    }
}
