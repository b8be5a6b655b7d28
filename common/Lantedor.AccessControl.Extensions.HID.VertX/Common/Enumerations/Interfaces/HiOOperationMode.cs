namespace Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations.Interfaces
{
    /// <summary>The operation mode of an Edge Evo's Hi-O bus.</summary>
    public enum HiOOperationMode
    {
        NoChange,
        Unknown,
        Legacy,
        HiO,
    }
}
