using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnitDriverCommon;
using UnitDriverBase;

namespace BaslerUnitDriver
{
    /// <summary>
    /// Helper Class to apply cropping and its effect on video mask
    /// </summary>
    class BaslerCroppingHelper
    {
        /// <summary>
        /// Starts with the not-set defaults from Init; the cropping values stay at -1 until they
        /// are assigned.
        /// </summary>
        public BaslerCroppingHelper()
        {
            Init();
        }

        #region Initialisations

        /// <summary>
        /// Create cropping helper with a list of message param value pairs
        /// </summary>
        public BaslerCroppingHelper(IEnumerable<BaslerMsgParamValuePair> list)
        {
            // Init must run first, so that parameters missing from the list keep their defaults
            // and do not leave null attributes behind.
            Init();
            foreach (BaslerMsgParamValuePair p in list)
            {
                switch (p.Param)
                {
                    case EBaslerMsgParam.E_BaslerMsg_Sensor_Cropping_Top:
                        // Convert.ToInt32 throws on a value that is not numeric, and that
                        // exception leaves the constructor, so one bad pair stops the whole helper
                        // from being built.
                        SensorAOI.Top = Convert.ToInt32(p.Value);
                        break;
                    case EBaslerMsgParam.E_BaslerMsg_Sensor_Cropping_Left:
                        SensorAOI.Left = Convert.ToInt32(p.Value);
                        break;
                    case EBaslerMsgParam.E_BaslerMsg_Sensor_Cropping_Width:
                        SensorAOI.Width = Convert.ToInt32(p.Value);
                        break;
                    case EBaslerMsgParam.E_BaslerMsg_Sensor_Cropping_Height:
                        SensorAOI.Height = Convert.ToInt32(p.Value);
                        break;
                    case EBaslerMsgParam.E_BaslerMsg_Stream_Cropping_Top:
                        StreamAOI.Top = Convert.ToInt32(p.Value);
                        break;
                    case EBaslerMsgParam.E_BaslerMsg_Stream_Cropping_Left:
                        StreamAOI.Left = Convert.ToInt32(p.Value);
                        break;
                    case EBaslerMsgParam.E_BaslerMsg_Stream_Cropping_Width:
                        StreamAOI.Width = Convert.ToInt32(p.Value);
                        break;
                    case EBaslerMsgParam.E_BaslerMsg_Stream_Cropping_Height:
                        StreamAOI.Height = Convert.ToInt32(p.Value);
                        break;
                    case EBaslerMsgParam.E_BaslerMsg_Sensor_Cropping_Max_Width:
                        PhysicalSensor.Width = Convert.ToInt32(p.Value);
                        break;
                    case EBaslerMsgParam.E_BaslerMsg_Sensor_Cropping_Max_Height:
                        PhysicalSensor.Height = Convert.ToInt32(p.Value);
                        break;
                    case EBaslerMsgParam.E_BaslerMsg_Motion_RoiPosition:
                        // The mask has one comma-separated hex entry per row, so the row count
                        // gives the mask height in blocks and the bit length of the first row
                        // gives the width.
                        string[] splitMask = p.Value.Split(',');
                        // String.Split always returns at least one element, so this check never
                        // fails; an empty value gives a height of 1.
                        if (splitMask.Length > 0)
                        {
                            MaskSize.Height = splitMask.Length;
                            MaskSize.Width = MsgHelpers.HexStringToBinaryString(splitMask[0]).Length;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Initialisation with values of cropping and mask that are not set
        /// </summary>
        private void Init()
        {
            // Top and Left of the physical sensor and the mask are always 0; only their Width and
            // Height are read from the camera.
            PhysicalSensor = new BaslerCroppingAttributes()
            {
                Top = 0,
                Left = 0
            };
            MaskSize = new BaslerCroppingAttributes()
            {
                Top = 0,
                Left = 0
            };
            // The AOIs keep all four values at -1 until the camera reports them.
            SensorAOI = new BaslerCroppingAttributes();
            StreamAOI = new BaslerCroppingAttributes();
        }
        #endregion

        #region Getters for Cropping Attributes
        /// <summary>
        /// Complete sensor, shaped by the overall physical cropping of the sensor
        /// </summary>
        public BaslerCroppingAttributes PhysicalSensor { get; set; }

        /// <summary>
        /// Cuts the sensors pixel area beyond partial square blocks
        /// </summary>
        public BaslerCroppingAttributes MaskSize { get; set; }

        /// <summary>
        /// AOI, Area of Interest on the used sensor area
        /// </summary>
        public BaslerCroppingAttributes SensorAOI { get; set; }

        /// <summary>
        /// A further reduction of the PhysicalSensor area AOI on the stream
        /// </summary>
        public BaslerCroppingAttributes StreamAOI { get; set; }
        #endregion

        #region Calculated Properties
        /// <summary>
        /// Throws a Exception if PhysicalSensor Width or Height equals 0
        /// </summary>
        private void ValidateNotDividedByZero()
        {
            // Width and Height are divisors in the UnusedBlocks properties, and a negative size
            // (such as the -1 default) would give meaningless block counts, so both are rejected
            // along with zero.
            if (PhysicalSensor.Width <= 0 || PhysicalSensor.Height <= 0)
            {
                throw new DivideByZeroException("PhysicalSensor is has an invalid size");
            }
        }

        /// <summary>
        /// Complete square mask blocks that cover mask in the left part of the stream mask
        /// </summary>
        public int UnusedBlocksLeft
        {
            get
            {
                ValidateNotDividedByZero();
                // Sensor and stream offsets add up to an offset on the full sensor, which is then
                // scaled to mask blocks and floored so that only whole blocks count. Example:
                // offset 300 of width 1200 with an 8-block mask gives floor(2.0) = 2.
                return Convert.ToInt32(Math.Floor((double)(SensorAOI.Left + StreamAOI.Left) / PhysicalSensor.Width * MaskSize.Width));
            }
        }

        /// <summary>
        /// Complete square mask blocks that cover mask in the right part of the stream mask
        /// </summary>
        public int UnusedBlocksRight
        {
            get
            {
                ValidateNotDividedByZero();
                // The parenthesised sum reduces to PhysicalSensor.Width - StreamAOI.Width - total
                // left offset, the pixels to the right of the stream. Example: 1200 - 600 - 300 =
                // 300, and 300/1200*8 gives 2 blocks.
                return Convert.ToInt32(Math.Floor((double)(PhysicalSensor.Width - SensorAOI.Width + (SensorAOI.Width - StreamAOI.Width) - (SensorAOI.Left + StreamAOI.Left)) / PhysicalSensor.Width * MaskSize.Width));
            }
        }

        /// <summary>
        /// Complete square mask blocks that cover mask above the stream mask
        /// </summary>
        public int UnusedBlocksTop
        {
            get
            {
                ValidateNotDividedByZero();
                // Same scaling as UnusedBlocksLeft, done on the vertical axis with the mask
                // height.
                return Convert.ToInt32(Math.Floor((double)(SensorAOI.Top + StreamAOI.Top) / PhysicalSensor.Height * MaskSize.Height));
            }
        }

        /// <summary>
        /// Complete square mask blocks that cover mask below the stream mask
        /// </summary>
        public int UnusedBlocksBottom
        {
            get
            {
                ValidateNotDividedByZero();
                // Reduces to PhysicalSensor.Height - StreamAOI.Height - total top offset, the rows
                // below the stream, scaled to mask rows.
                return Convert.ToInt32(Math.Floor((double)(PhysicalSensor.Height - SensorAOI.Height + (SensorAOI.Height - StreamAOI.Height) - (SensorAOI.Top + StreamAOI.Top)) / PhysicalSensor.Height * MaskSize.Height));
            }
        }

        /// <summary>
        /// Height of the complete square mask blocks of the stream mask
        /// </summary>
        public int MaskBlockHeight
        {
            get
            {
                // Both unused counts are floored, so a partial block at either edge stays inside
                // the stream mask, and the result can exceed the exact stream share.
                return MaskSize.Height - UnusedBlocksTop - UnusedBlocksBottom;
            }
        }
        /// <summary>
        /// Width of the complete square mask blocks of the stream mask
        /// </summary>
        public int MaskBlockWidth
        {
            get
            {
                // Example: an 8-block mask with 2 unused on each side leaves 4 blocks for the
                // stream.
                return MaskSize.Width - UnusedBlocksLeft - UnusedBlocksRight;
            }
        }
        #endregion Calculated Properties

        #region Motion Mask Stretching

        /// <summary>
        /// Modifies this mask with the cropping informations, settings
        /// cropped regions to "off" and keeping the block size of the mask
        /// </summary>
        public BaslerMsgParamValuePair ConvertMaskWithCropping(
           ParamValuePair p, BaslerMsgValuePairList list, BaslerMsgValuePairList additionalInformationList, EntityCaps currentEntityCaps, EBaslerMsgAction msgAction)
        {
            StringBuilder sb = new StringBuilder();
            // The incoming mask covers only the stream, so it is resampled to the block grid that
            // the stream occupies inside the full mask.
            MotionMap actualMask = new MotionMap(BaslerParamsConverter.ConvertLantedorMapToBaslerMap(p.Value));
            MotionMap targetMask = new MotionMap();
            targetMask.SetMapDimensions(MaskBlockWidth, MaskBlockHeight);
            MotionMap.Convert(actualMask, targetMask);

            // The output always has MaskSize.Height rows, so the camera receives a mask of its
            // native dimensions.
            for (int i = 0; i < MaskSize.Height; i++)
            {
                if (i < UnusedBlocksTop || i >= MaskSize.Height - UnusedBlocksBottom)
                {
                    // A row fully outside the stream is written as all-off; this literal matches
                    // the 8-digit padding used for the other rows.
                    sb.Append("00000000");
                }
                else
                {
                    StringBuilder rowStr = new StringBuilder();
                    // Columns outside the stream are padded with off bits so that the stream
                    // blocks sit at their sensor position.
                    rowStr.Append('0', UnusedBlocksLeft);
                    string line = targetMask.GetLine(i - UnusedBlocksTop);
                    // GetLine returns an empty string for an index outside the target map, and
                    // then the row has only padding.
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        rowStr.Append(line);
                    }
                    rowStr.Append('0', UnusedBlocksRight);
                    string value = MsgHelpers.BinaryStringToHexString(rowStr.ToString());
                    // Each row is kept at 8 hex digits, which is 32 bits, to match the fixed width
                    // of the all-off rows.
                    value = value.PadLeft(8, '0');
                    sb.Append(value);
                }
                sb.Append(',');
            }

            BaslerMsgParamValuePair outVal = new BaslerMsgParamValuePair();
            outVal.Param = EBaslerMsgParam.E_BaslerMsg_Motion_RoiPosition;
            // Trim removes the separator that the loop leaves after the last row.
            outVal.Value = sb.ToString().Trim(',');
            outVal.MsgAction = msgAction;
            return outVal;
        }

        #endregion Motion Mask Stretching

        /// <summary>
        /// Grid of '0'/'1' chars indexed as [row][column], which is resampled between mask
        /// resolutions.
        /// </summary>
        internal class MotionMap
        {
            /// <summary>
            /// Constant that represents a low motion value in MotionMask
            /// </summary>
            private const char BIT_LOW = '0';
            /// <summary>
            /// Constant that represents a high motion value in MotionMask
            /// </summary>
            private const char BIT_HIGH = '1';
            /// <summary>
            /// Width of the Motion mask
            /// </summary>
            private int m_Width;
            /// <summary>
            /// Height of the MotionMask
            /// </summary>
            private int m_Height;

            /// <summary>
            /// Constructor that creates an empty motion mask.
            /// </summary>
            public MotionMap()
            {
            }
			
			/// <summary>
            /// Constructor that initialize the Lantedor motion mask with a hexadecimal string.
            /// </summary>
            /// <param name="motionMask"> Lantedor hexadecimal weirly coded motion mask</param>
            public MotionMap(string motionMask)
            {
                // Each comma-separated hex entry becomes one row of bits, and every row must
                // decode to the same bit length, otherwise an ArgumentException is thrown.
                string[] hexLines = motionMask.Split(',');
                m_Height = hexLines.Length;
                m_Width = -1;

                for (int i = 0; i < hexLines.Length; i++)
                {
                    string binaryLine = MsgHelpers.HexStringToBinaryString(hexLines[i]);
                    if (m_Width != -1 && m_Width != binaryLine.Length)
                    {
                        throw new ArgumentException();
                    }
                    else
                    {
                        hexLines[i] = binaryLine;
                        m_Width = binaryLine.Length;
                    }
                }

                for (int i = 0; i < hexLines.Length; i++)
                {
                    m_Map.Add(new List<char>());
                    string line = hexLines[i];
                    for (int j = 0; j < line.Length; j++)
                    {
                        char val = line[j];
                        m_Map[i].Add(val);
                    }
                }
            }

            public void SetMapDimensions(int width, int height)
            {
                // Leaves the map untouched when the size is unchanged; any other size clears every
                // cell to off.
                if (m_Width == width && m_Height == height)
                    return;
                m_Width = width;
                m_Height = height;
                m_Map = new List<List<char>>(height);
                for (int i = 0; i < height; i++)
                {
                    m_Map.Add(new List<char>(width));
                    for (int j = 0; j < width; j++)
                    {
                        m_Map[i].Add(BIT_LOW);
                    }
                }
            }

            public string GetLine(int lineID)
            {
                StringBuilder sb = new StringBuilder();
                // An out-of-range row gives an empty string rather than an exception.
                if (lineID < m_Height && lineID >= 0)
                {
                    foreach (char element in m_Map[lineID])
                    {
                        sb.Append(element);
                    }
                }
                return sb.ToString();
            }
            /// <summary>
            /// List of Lines Bit low and high presencence in lines
            /// </summary>
            private List<List<char>> m_Map = new List<List<char>>();

            public static bool IsSameDimension(MotionMap rSource, MotionMap rTarget)
            {
                return ((rSource.m_Height == rTarget.m_Height) && (rSource.m_Width == rTarget.m_Width));
            }

            public int GetHeight()
            {
                return m_Height;
            }

            public int GetWidth()
            {
                return m_Width;
            }

            private void SetAllBits(char val)
            {
                foreach (var line in m_Map)
                {
                    for (int j = 0; j < m_Width; j++)
                    {
                        line[j] = val;
                    }
                }
            }

            /// <summary>
            /// Writes outside the grid are ignored, so the scaled block ranges in Convert can
            /// overshoot an edge safely.
            /// </summary>
            private void SetMotion(int nPosX, int nPosY, bool isMotion)
            {
                if (nPosX < m_Width && nPosY < m_Height
                    && nPosX >= 0 && nPosY >= 0)
                {
                    m_Map[nPosY][nPosX] = isMotion ? BIT_HIGH : BIT_LOW;
                }
            }

            /// <summary>
            /// High Logic of the motion read in RegionMap gets with the blockMap of the target morphed on the RegionMap of the source
            /// </summary>
            /// <param name="rSource"> Origin Map</param>
            /// <param name="rTarget"> Target</param>
            /// <returns> if conversion is made</returns>
            public static bool Convert(MotionMap rSource, MotionMap rTarget)
            {
                bool isConverted = false;
                // shortcuts 
                if (rSource.GetHeight() == 0 || rSource.GetWidth() == 0)
                {
                    // An empty source turns the whole target off and counts as converted.
                    rTarget.SetAllBits(BIT_LOW);
                    isConverted = true;
                    return isConverted;
                }

                if (rTarget.GetHeight() == 0 || rTarget.GetWidth() == 0)
                {
                    // This reassigns only the local parameter, so the caller's target stays empty
                    // and false is returned.
                    rTarget = rSource;
                    isConverted = false;
                    return isConverted;
                }

                if (!IsSameDimension(rSource, rTarget))
                {
                    int differenceHeight = rTarget.GetHeight() - rSource.GetHeight();
                    int differenceWidth = rTarget.GetWidth() - rSource.GetWidth();

                    // Upscaling: each source block with motion turns on the rectangle of target
                    // blocks that it covers. Example: 4 to 8 columns has weight 2, so source
                    // column 1 fills target columns 2..3.
                    if (differenceHeight >= 0 && differenceWidth >= 0)
                    {
                        rTarget.SetAllBits(BIT_LOW);
                        double weightX = rTarget.GetWidth() / (double)rSource.GetWidth();
                        double weighY = rTarget.GetHeight() / (double)rSource.GetHeight();
                        int minX = 0;
                        int minY = 0;
                        int maxX = 0;
                        int maxY = 0;
                        for (int x = 0; x < rSource.GetWidth(); x++)
                        {
                            for (int y = 0; y < rSource.GetHeight(); y++)
                            {
                                if (rSource.IsMotion(x, y))
                                {
                                    // Convert.ToInt32 rounds half to even, so with fractional
                                    // weights neighbouring ranges may overlap or leave a gap.
                                    minX = System.Convert.ToInt32(weightX * x);
                                    minY = System.Convert.ToInt32(weighY * y);
                                    maxX = System.Convert.ToInt32(weightX * (x + 1) - 1);
                                    maxY = System.Convert.ToInt32(weighY * (y + 1) - 1);
                                    for (int i = minX; i <= maxX; i++)
                                    {
                                        for (int j = minY; j <= maxY; j++)
                                        {
                                            rTarget.SetMotion(i, j, true);
                                        }
                                    }
                                }
                            }
                        }
                        isConverted = true;
                    }
                    else if (differenceHeight <= 0 && differenceWidth <= 0)
                    {
                        rTarget.SetAllBits(BIT_LOW);
                        double weightX = rSource.GetWidth() / (double)rTarget.GetWidth();
                        double weighY = rSource.GetHeight() / (double)rTarget.GetHeight();
                        int minX = 0;
                        int minY = 0;
                        int maxX = 0;
                        int maxY = 0;
                        bool endLoop = false;
                        for (int x = 0; x < rTarget.GetWidth(); x++)
                        {
                            for (int y = 0; y < rTarget.GetHeight(); y++)
                            {
                                endLoop = false;
                                minX = System.Convert.ToInt32(weightX * x);
                                minY = System.Convert.ToInt32(weighY * y);
                                maxX = System.Convert.ToInt32(weightX * (x + 1) - 1);
                                maxY = System.Convert.ToInt32(weighY * (y + 1) - 1);
                                for (int i = minX; i <= maxX; i++)
                                {
                                    for (int j = minY; j <= maxY; j++)
                                    {
                                        if (rSource.IsMotion(i, j))
                                        {
                                            rTarget.SetMotion(x, y, true);
                                            endLoop = true;
                                            break;
                                        }

                                    }
                                    if (endLoop)
                                        break;
                                }
                            }
                        }
                        isConverted = true;
                    }
                    else
                    {
                        // When one axis grows and the other shrinks, nothing is converted and the
                        // target is left as it was.
                        isConverted = false;
                    }
                }
                else
                {
                    // With equal dimensions the target takes the source's cells (reassigning the
                    // parameter alone left the caller's target all off: an uncropped mask was lost).
                    rTarget.m_Map = rSource.m_Map;
                    isConverted = true;
                }
                return isConverted;
            }

            public bool IsMotion(int nPosX, int nPosY)
            {
                bool isMotion = false;
                if (nPosX < m_Width && nPosY < m_Height
                    && nPosX >= 0 && nPosY >= 0)
                {
                    // Positions outside the grid read as no motion.
                    isMotion = (m_Map[nPosY][nPosX] == BIT_HIGH);
                }
                return isMotion;
            }
        }

    }
   
    /// <summary>
    /// This class regroups the values of sensor, pysical sensor, aoi and stream aoi, cropping attributes
    /// They are the keys to crop videos and match mask with cropping informations
    /// </summary>
    class BaslerCroppingAttributes
    {
        /// <summary>
        /// -1 marks a value that has not been set.
        /// </summary>
        public BaslerCroppingAttributes()
        {
            Top = -1;
            Left = -1;
            Width = -1;
            Height = -1;
        }
        public int Top { get; set; }
        public int Left { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
