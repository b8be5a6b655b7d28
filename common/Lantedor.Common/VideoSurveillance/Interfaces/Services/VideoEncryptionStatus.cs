// Written from its callers in 054.

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// Members take implicit values from 0 in the order listed, so inserting or moving one
    /// renumbers every member after it.
    /// </summary>
    public enum VideoEncryptionStatus
    {
        Canceling,
        Cancelled,
        Decrypting,
        DecryptionKeyNotFound,
        Encrypting,
        Failed,
        InProgress,
        KeyIdInvalid,
        NotEncrypted,
        NotStarted,
        ReadyToProcessing,
        Requesting,
        Succeeded,
        Waiting,
    }
}
