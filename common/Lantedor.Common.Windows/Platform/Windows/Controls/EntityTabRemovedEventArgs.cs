// Written from its callers in 054 (a schedule tab removed from the camera colour or motion detection page).
namespace Lantedor.Platform.Windows.Controls
{
    public class EntityTabRemovedEventArgs : System.EventArgs
    {
        public EntityTabRemovedEventArgs(System.Guid entityGuid)
        {
            EntityGuid = entityGuid;
        }

        public System.Guid EntityGuid { get; }
    }
}
