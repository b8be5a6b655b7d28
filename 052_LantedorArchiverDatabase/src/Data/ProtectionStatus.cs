namespace Lantedor.Archiver.Database.Data
{
    /// <summary>Who asked for a video file's protection; a new recording has none.</summary>
    public enum ProtectionStatus
    {
        None = 0,
    }
}
