/*
 * Describes motion detection for a device in two shapes: the limits it supports and one configured
 * region. The capabilities class starts with detection off and every range, count and size at
 * zero, so a caller only overwrites what it can read. The region class keeps its rectangle as two
 * opposite corner points and turns them into a comma-separated corner list on request.
 */
using System.Drawing;

namespace SunapiCommon.MotionDetection
{
    public class SunapiMotionCaps
    {
        public DetectionType DetectionType { get; set; }
        public System.Tuple<int,int> RoiWidth { get; set; }
        public System.Tuple<int,int> RoiHeight { get; set; }
        public Rectangle MaxObjectSizeRange { get; set; }
        public Rectangle MinObjectSizeRange { get; set; }
        public int MaxNumberRoi { get; set; }
        public int NbPointsCoordinates { get; set; }
        public bool HardwareMotionConfigurationSupported { get; set; }

        /// <summary>
        /// Each value starts empty or zero so an instance that never gets filled reads as having no
        /// motion support.
        /// </summary>
        public SunapiMotionCaps()
        {
            DetectionType = DetectionType.Off;
            MaxNumberRoi = 0;
            NbPointsCoordinates = 0;
            HardwareMotionConfigurationSupported = false;
            MaxObjectSizeRange = new Rectangle();
            MinObjectSizeRange = new Rectangle();
            RoiWidth = System.Tuple.Create(0, 0);
            RoiHeight = System.Tuple.Create(0, 0);
        }
    }

    public class SunapiMotionConfig
    {
        public Point TopLeft { get; set; }
        public Point BottomRight { get; set; }
        public bool Enabled { get; set; }
        public Size MaxObjectSize { get; set; }
        public Size MinObjectSize { get; set; }
        public int Num { get; set; }
        public RoiMode RoiMode { get; set; }
        public SensitivityType Sensitivity { get; set; }
        
        /// <summary>
        /// With TopLeft (10,20) and BottomRight (30,40), passing 2 gives "10,20,30,40". Passing 4
        /// gives "10,20,10,40,30,40,30,20", the corners in the order top-left, bottom-left,
        /// bottom-right, top-right. Any other count returns an empty string.
        /// </summary>
        public string Coordinates(int nbPoints = 4)
        {
            string coordinatesStr = string.Empty;
            if (nbPoints == 2)
            {
                coordinatesStr = $"{TopLeft.X},{TopLeft.Y},{BottomRight.X},{BottomRight.Y}";
            }
            else if (nbPoints == 4)
            {
                coordinatesStr = $"{TopLeft.X},{TopLeft.Y},{TopLeft.X},{BottomRight.Y},{BottomRight.X},{BottomRight.Y},{BottomRight.X},{TopLeft.Y}";
            }

            return coordinatesStr;
        }
    }
}
