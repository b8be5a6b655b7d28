// Written from its callers in 054 (a schedule tab added to the camera colour or motion detection page).
namespace Lantedor.Platform.Windows.Controls
{
    public class EntityTabAddedEventArgs : System.EventArgs
    {
        public EntityTabAddedEventArgs(System.Guid entityGuid)
        {
            EntityGuid = entityGuid;
        }

        public System.Guid EntityGuid { get; }
    }
}
