// Written from its callers in 054 (the CCTV keyboard's PTZ coordinates manager reads a camera's bitrate stream): the
// media of a camera's streams, by the names the callers use; MediaTypeHelpers gives each one's stream type.
namespace Lantedor.Media
{
    public enum MediaType
    {
        Bitrate,
    }
}
