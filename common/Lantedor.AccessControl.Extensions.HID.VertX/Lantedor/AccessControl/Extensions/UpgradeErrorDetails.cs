namespace Lantedor.AccessControl.Extensions
{
    /// <summary>Why a firmware upgrade failed.</summary>
    public enum UpgradeErrorDetails
    {
        Success,
        General_Error,
        Upload_Failure,
        ControlBoardAcknowledgment_Failure,
    }
}
