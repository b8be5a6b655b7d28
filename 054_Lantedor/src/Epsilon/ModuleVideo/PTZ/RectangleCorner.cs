namespace Lantedor.Epsilon.ModuleVideo.PTZ
{
    /// <summary>
    /// Corner of a rectangle
    /// </summary>
    public enum RectangleCorner
    {
        /// <summary>
        /// Declaration order puts both left corners first, not clockwise.
        /// </summary>
        TopLeft,           //!< Top Left
        BottomLeft,           //!< Bottom Left
        TopRight,           //!< Top Right
        BottomRight,           //!< Bottom Right
    }
}
