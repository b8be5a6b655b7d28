namespace Lantedor.VideoSurveillance.Module.Components.TileView
{
    /// <summary>
    /// Defines the resize direction (see WPF Thumb.DragDelta)
    /// </summary>
    public enum ResizeDirection
    {
        /// <summary>
        /// The drag delta resulted in an cordinate increment or a horizontal size decrement
        /// </summary>
        Left,

        /// <summary>
        /// The drag delta resulted in an orindate increment or a vertical size decrement
        /// </summary>
        Top,

        /// <summary>
        /// The drag delta resulted in a horizontal size increment
        /// </summary>
        Right,

        /// <summary>
        /// The drag delta resulted in a vertical size increment
        /// </summary>
        Bottom,

        /// <summary>
        /// The drag delta resulted in a horizontal or vertical sie or cordinate increment (or decrement)
        /// </summary>
        TopLeft,

        /// <summary>
        /// The drag delta resulted in a horizontal or vertical sie or cordinate increment (or decrement)
        /// </summary>
        TopRight,

        /// <summary>
        /// The drag delta resulted in a horizontal or vertical sie or cordinate increment (or decrement)
        /// </summary>
        BottomLeft,

        /// <summary>
        /// The drag delta resulted in a horizontal or vertical sie or cordinate increment (or decrement)
        /// </summary>
        BottomRight
    }
}
