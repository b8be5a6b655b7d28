using System.Windows;
using System.Windows.Input;

namespace Lantedor.Platform.Maps.Common
{
    /// <summary>
    /// MapItemMouseButtonEventArgs class.
    /// </summary>
    public sealed class MapItemMouseButtonEventArgs : MouseButtonEventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MapItemMouseButtonEventArgs" /> class.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <param name="evt">The event.</param>
        public MapItemMouseButtonEventArgs(MouseButtonEventArgs args, RoutedEvent evt)
            : base(args.MouseDevice, args.Timestamp, args.ChangedButton, args.StylusDevice)
        {
            // Copies an incoming mouse event under another routed event so it can be raised again.
            // RoutedEvent must be set before the copy is raised.
            RoutedEvent = evt;
            // Source takes the incoming OriginalSource, not its Source, so the copy points at the
            // innermost element that was hit.
            Source = args.OriginalSource;
            // Handled is carried over, so an event that was already handled stays handled.
            Handled = args.Handled;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapItemMouseButtonEventArgs" /> class.
        /// </summary>
        /// <param name="mouse">The mouse.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="button">The button.</param>
        public MapItemMouseButtonEventArgs(MouseDevice mouse, int timestamp, MouseButton button)
            : base(mouse, timestamp, button)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapItemMouseButtonEventArgs"/> class.
        /// </summary>
        /// <param name="mouse">The mouse.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="button">The button.</param>
        /// <param name="stylusDevice">The stylus device.</param>
        public MapItemMouseButtonEventArgs(MouseDevice mouse, int timestamp, MouseButton button, StylusDevice stylusDevice)
            : base(mouse, timestamp, button, stylusDevice)
        {
        }
        #endregion
    }
}
