// Written from its callers in 054 (the video content, camera widget and digital PTZ view read what the dewarper can do
// with a camera's lens).
using System.Collections.Generic;

namespace Lantedor.Codec.Dewarping.LensProperties
{
    /// <summary>What the dewarper can do with a lens: its viewing modes, digital PTZ, and the overview it draws.</summary>
    public interface ILensProperties
    {
        /// <summary>True when the lens's picture is looked through as a digital PTZ (pan, tilt and zoom in the picture).</summary>
        bool UseDigitalPtzView { get; }

        IEnumerable<ViewingMode> ViewingModes { get; }

        /// <summary>How the overview of the lens's whole picture draws the part shown.</summary>
        Lantedor.VideoSurveillance.Common.Enumerations.DewarpedZoneDrawingMode OverviewMode { get; }

        bool CanZoom(ViewingMode viewingMode);

        bool CanMove(ViewingMode viewingMode);

        /// <summary>The pan, tilt and zoom that show a rectangle of the picture (in the pixels of a canvas of the size given); false when it cannot be shown.</summary>
        bool ConvertDigitalZoomPreset(int x, int y, int width, int height, int canvasWidth, int canvasHeight, out double pan, out double tilt, out double zoom);
    }
}
