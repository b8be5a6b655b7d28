/*
 * Provides a singleton lookup from the unit's MJPEG framesize and the MPEG4 framesize to a
 * numbered pattern. GetPattern first derives the unit framesize from the requested MJPEG and MPEG4
 * sizes, returns that choice through its ref parameter, and then builds the pattern name from the
 * table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JVCUnitDriver
{
     public sealed class JVCFramesizePatternSelector : Dictionary<string, Dictionary<string, int>>
    {
        public static readonly JVCFramesizePatternSelector instance = new JVCFramesizePatternSelector();

        static JVCFramesizePatternSelector()
        {
            instance.Init();
        }

        void Init()
        {
            Dictionary<string, int> qvgaSel = new Dictionary<string, int>();
            qvgaSel.Add("qvga", 4);
            this.Add("qvga", qvgaSel);

            Dictionary<string, int> vgaSel = new Dictionary<string, int>();
            vgaSel.Add("vga", 3);
            this.Add("vga", vgaSel);

            Dictionary<string, int> quadvgaSel = new Dictionary<string, int>();
            quadvgaSel.Add("qvga", 2);
            quadvgaSel.Add("vga", 1);
            this.Add("quadvga", quadvgaSel);
        }

        public String GetPattern(ref string strUnitMjpegFramesize, string strOmnicastMjpegFramesize, string strMpeg4Framesize)
        {

            if (strOmnicastMjpegFramesize == "vga" && strMpeg4Framesize == "qvga")
        		strUnitMjpegFramesize  = "quadvga";
        	else
            {
                if (strOmnicastMjpegFramesize == "qvga" && strMpeg4Framesize == "vga")
        		    strUnitMjpegFramesize = "vga";
        	    else
        		    strUnitMjpegFramesize = strOmnicastMjpegFramesize;
            }
        
        	// Trace: vga with qvga gives "quadvga" and then "pattern2"; qvga with vga gives "vga"
        	// and "pattern3". A pair that is missing from the table throws KeyNotFoundException,
        	// but only after the ref value has already been set.
        	return "pattern"+this[strUnitMjpegFramesize][strMpeg4Framesize].ToString(CultureInfo.InvariantCulture);
        }
    }
}
