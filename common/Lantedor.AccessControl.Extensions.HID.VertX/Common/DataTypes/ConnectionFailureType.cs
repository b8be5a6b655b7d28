namespace Lantedor.AccessControl.Extensions.HID.VertX.Common.DataTypes
{
    /// <summary>Why a controller connection failed (the failure side of a connection's outcome).</summary>
    public enum ConnectionFailureType
    {
    }
}
