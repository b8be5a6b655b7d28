// Written from its callers in 039: an access-control event shown in a tile (the cardholder's and access point's), which it troubleshoots.
namespace Lantedor.AccessControl.Interfaces.Contents
{
    public interface IAccessControlEventContent : Lantedor.Synergis.Common.Interfaces.Tiles.IEventContent
    {
        /// <summary>Opens the troubleshooter on the event's cardholder and access point.</summary>
        void Troubleshoot();
    }
}
