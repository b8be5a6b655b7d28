// Written from its implementer (Camera) and caller (SmartClickHandler): a map view that a
// smart-click can aim.
namespace Lantedor.Platform.Interfaces.Maps
{
    public interface ISmartClickCapable
    {
        SmartClickInformations GetSmartClickInformations();

        void OnSmartClick(SmartClickPosition smartClickPosition, bool displayVideo);
    }
}
