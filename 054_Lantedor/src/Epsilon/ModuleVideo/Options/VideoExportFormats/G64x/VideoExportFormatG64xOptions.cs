/*
 * G64x export format options. They inherit every G64 option and change only the reported format
 * type, which becomes VideoExportFormatG64x.
 */
using System;
using Lantedor.Epsilon.ModuleVideo.Export.VideoExportFormats.G64x;
using Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.G64;

namespace Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.G64x
{
    public class VideoExportFormatG64xOptions : VideoExportFormatG64Options
    {
        public override Type VideoExportFormatType => typeof(VideoExportFormatG64x);
    }
}
