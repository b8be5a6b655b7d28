// Written from its callers in 054 (the video content raises it; the tile viewer applies the new window, animated or not
// after what caused it).
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public class ViewWindowChangedEventArgs : System.EventArgs
    {
        /// <param name="isCausedByUserInput">False when the window changed because the stream's size did.</param>
        public ViewWindowChangedEventArgs(bool isCausedByUserInput)
        {
            IsCausedByUserInput = isCausedByUserInput;
        }

        public bool IsCausedByUserInput { get; }
    }
}
