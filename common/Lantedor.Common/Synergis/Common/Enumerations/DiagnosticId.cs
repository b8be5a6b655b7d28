// Written from its callers (047's map items Camera, Door and Zone, whose [MapLayer] takes one of these
// as the resource id of the layer's name): diagnostic ids of the platform. No file of the checkout
// gives their values; they are numbered here.
namespace Lantedor.Synergis.Common.Enumerations
{
    public static class DiagnosticId
    {
        public const int VSDashboard_RefreshCameraConnectionDegraded = 3001;

        public const int AccessControl_ResetDoorLockOptionsTimeOnDoor = 3002;

        public const int MonitoringApp_TileMapServiceLoadFailure = 3003;
    }
}
