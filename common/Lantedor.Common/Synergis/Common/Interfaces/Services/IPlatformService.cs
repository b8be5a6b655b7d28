// Written from its callers in 054 (the video module's Load in the server administration application): the
// application's platform service, which the host registers.
namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IPlatformService
    {
        // Called by 039's door and elevator pages; 054's video module supplies the picker through IPlatformServiceSetup.
        /// <summary>Lets the user choose a PTZ preset of the camera, the current one shown; null when the choice is dismissed.</summary>
        int? SelectPreset(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCamera camera, int existingPreset);
    }
}
