/*
 * The fields a video file update can target; EndDateTimeAndSize is zero and so is the default.
 */
namespace Lantedor.Archiver.Database
{
    public enum UpdateType
    {
        EndDateTimeAndSize = 0,
        Protection,
        LostDateTime,
        IntegrityCheck
    }
}
