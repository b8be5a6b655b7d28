// Written from its implementer in 048 (Tile), which follows the mouse over windows of other processes.
namespace Lantedor.Windows.Hooks
{
    /// <summary>Something the mouse tracker tells where the mouse is and what it does.</summary>
    public interface IMouseTrack
    {
        void OnTrackMouseMove(System.Windows.Forms.MouseEventArgs e);

        void OnTrackMouseButtonDown(System.Windows.Forms.MouseEventArgs e);

        void OnTrackMouseButtonUp(System.Windows.Forms.MouseEventArgs e);

        void OnTrackMouseButtonDoubleClick(System.Windows.Forms.MouseEventArgs e);

        void OnTrackMouseWheel(int nDelta);
    }
}
