// Written from its caller (MapFieldOfViewsMonitoring): a camera and the address of its PTZ
// coordinates stream.
namespace Lantedor.Media.Ptz
{
    public class PtzUriInfo
    {
        public PtzUriInfo(CameraIdentity camera, string streamUri)
        {
            Camera = camera;
            StreamUri = streamUri;
        }

        public CameraIdentity Camera { get; }

        public string StreamUri { get; }
    }
}
