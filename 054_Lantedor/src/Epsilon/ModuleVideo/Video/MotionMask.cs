using System;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    /// <summary>
    /// Represent a motion mask
    /// </summary>
    public class MotionMask
    {
        #region Constants

        private const int BitsPerBytes = 8;

        #endregion

        #region Members

        private readonly int m_height;
        private readonly bool[] m_maskValues;
        private readonly int m_width;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the height of the mask
        /// </summary>
        public int Height
        {
            get { return m_height; }
        }

        /// <summary>
        /// Gets the mask values.
        /// </summary>
        public bool[] Values
        {
            get { return m_maskValues; }
        }

        /// <summary>
        /// Gets the width of the mask.
        /// </summary>
        public int Width
        {
            get { return m_width; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="MotionMask"/> class.
        /// </summary>
        /// <param name="width">The width of the mask.</param>
        /// <param name="height">The height of the mask.</param>
        /// <param name="values">The values of the mask.</param>
        public MotionMask(int width, int height, bool[] values)
        {
            m_width = width;
            m_height = height;
            m_maskValues = values;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MotionMask"/> class.
        /// </summary>
        /// <param name="width">The width of the mask.</param>
        /// <param name="height">The height of the mask.</param>
        public MotionMask(int width, int height)
        {
            m_width = width;
            m_height = height;
            // An all-false mask of width * height cells, stored row by row.
            m_maskValues = new bool[m_width * m_height];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MotionMask"/> class.
        /// </summary>
        /// <param name="width">The width of the mask.</param>
        /// <param name="height">The height of the mask.</param>
        /// <param name="values">The values of the mask.</param>
        public MotionMask(int width, int height, ushort[] values)
        {
            m_width = width;
            m_height = height;
            // Each UInt16 supplies only 8 flags, from its low byte, so the value count is 8 times
            // the word count and must match width * height for indexing to stay in range.
            m_maskValues = ToBoolean(values);
        }

        /// <summary>
        /// Creates a mask from a camera.GetMask() queried variant.
        /// This operation is the reverse of ToVariant().  
        /// </summary>
        /// <param name="variant">Variant to un-marshall the mask from.</param>
        /// <returns>MotionMask for a given variant</returns>
        internal static MotionMask CreateMaskFromVariant(Object variant)
        {
            if (variant is Array)
            {
                var variantArray = (Array)variant;
                // The variant layout is [width, height, packed words...]; for example a 16x2 mask
                // gives 2 + 4 elements.
                var width = (UInt16)variantArray.GetValue(0);
                var height = (UInt16)variantArray.GetValue(1);
                var values = new UInt16[variantArray.Length - 2];
                Array.Copy(variantArray, 2, values, 0, values.Length);
                return new MotionMask(width, height, values);
            }
            // Any non-array input yields null instead of throwing.
            return null;
        }

        /// <summary>
        /// Transforms a CBAMask into a Variant object for transmitting to RVA.
        /// This operation is the reverse of CreateMaskFromVariant.  
        /// </summary>
        /// <returns>UInt16 Array containing the mask.</returns>
        internal Object ToVariant()
        {
            UInt16[] values = ToUInt16(m_maskValues);
            // Mirrors CreateMaskFromVariant: width and height first, then the packed words;
            // Convert.ToUInt16 throws if a dimension exceeds 65535.
            var returnVariant = Array.CreateInstance(typeof(UInt16), values.Length + 2);
            returnVariant.SetValue(Convert.ToUInt16(m_width), 0);
            returnVariant.SetValue(Convert.ToUInt16(m_height), 1);
            Array.Copy(values, 0, returnVariant, 2, values.Length);
            return returnVariant;
        }

        /// <summary>
        /// Convert a motion mask.
        /// Can only upscale or downscale.  
        /// </summary>
        /// <param name="sourceMask">Mask to convert from.</param>
        /// <param name="targetMask">Mask to convert to.</param>
        /// <returns>True if the conversion succeed or false otherwise.</returns>
        internal static bool ConvertMask(MotionMask sourceMask, MotionMask targetMask)
        {
            bool success = false;
            int deltaHeight = targetMask.Height - sourceMask.Height;
            int deltaWidth = targetMask.Width - sourceMask.Width;
            // Upscaling requires both dimensions to grow or stay equal; mixed growth and shrink
            // matches neither branch and returns false.
            if (deltaHeight >= 0 && deltaWidth >= 0)
            {
                double ratioX = (double)targetMask.Width / (double)sourceMask.Width;
                double ratioY = (double)targetMask.Height / (double)sourceMask.Height;

                int minX = 0;
                int minY = 0;
                int maxX = 0;
                int maxY = 0;
                for (int x = 0; x < sourceMask.Width; x++)
                {
                    for (int y = 0; y < sourceMask.Height; y++)
                    {
                        // Values are row-major: cell (x, y) is at x + y * Width.
                        if (sourceMask.Values[x + (y * sourceMask.Width)])
                        {
                            minX = (int)(ratioX * (x));
                            minY = (int)(ratioY * (y));
                            // Each set source cell fills its scaled block; for a ratio of 2, cell
                            // x = 3 covers target columns 6 to 7.
                            maxX = (int)(ratioX * (x + 1) - 1);
                            maxY = (int)(ratioY * (y + 1) - 1);
                            for (int i = minX; i <= maxX; i++)
                            {
                                for (int j = minY; j <= maxY; j++)
                                {
                                    // Target cells are only ever set true, so existing target
                                    // values are OR-ed with the result rather than cleared.
                                    targetMask.Values[targetMask.Width * j + i] = true;
                                }
                            }
                        }
                    }
                }
                success = true;
            }
            else if (deltaHeight <= 0 && deltaWidth <= 0)
            {
                double ratioX = (double)sourceMask.Width / (double)targetMask.Width;
                double ratioY = (double)sourceMask.Height / (double)targetMask.Height;

                int minX = 0;
                int minY = 0;
                int maxX = 0;
                int maxY = 0;
                for (int x = 0; x < targetMask.Width; x++)
                {
                    for (int y = 0; y < targetMask.Height; y++)
                    {
                        bool detected = false;
                        minX = (int)(ratioX * (x));
                        minY = (int)(ratioY * (y));
                        // Each target cell samples its source block; with ratio 2.5, target x = 1
                        // covers source columns 2 to 3.
                        maxX = (int)(ratioX * (x + 1) - 1);
                        maxY = (int)(ratioY * (y + 1) - 1);
                        for (int i = minX; i <= maxX; i++)
                        {
                            for (int j = minY; j <= maxY; j++)
                            {
                                if (sourceMask.Values[i + (j * sourceMask.Width)])
                                {
                                    // Any set source cell in the block marks the target cell, and
                                    // the remaining cells are skipped.
                                    targetMask.Values[targetMask.Width * y + x] = true;
                                    detected = true;
                                    break;
                                }
                            }
                            if (detected)
                            {
                                break;
                            }
                        }
                    }
                }
                success = true;
            }
            return success;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Convert an array of WORD to an array of bool.
        /// </summary>
        /// <param name="wordArray">The array to convert.</param>
        /// <returns>The converted array of bool.</returns>
        private static bool[] ToBoolean(UInt16[] wordArray)
        {
            bool[] result = new bool[wordArray.Length * BitsPerBytes];
            for (int i = 0; i < wordArray.Length; i++)
            {
                // Bits are read from the low byte, most significant first, so 0x80 maps to the
                // first flag of each group of eight.
                int currentMask = 0x80;
                int currentWord = wordArray[i];
                for (int j = i * BitsPerBytes, maxBitIdx = j + BitsPerBytes; j < maxBitIdx; j++)
                {
                    result[j] = (currentWord & currentMask) != 0;
                    currentMask >>= 1;
                }
            }
            return result;
        }

        /// <summary>
        /// Convert an array of bool to an array of UInt16.
        /// </summary>
        /// <param name="boolArray">The array to convert.</param>
        /// <returns>The converted array of UInt16.</returns>
        private static UInt16[] ToUInt16(bool[] boolArray)
        {
            // The word count rounds up so trailing flags are kept in a final partial word; for
            // example 20 flags give 3 words, the last holding 4 flags.
            UInt16[] result = new UInt16[(boolArray.Length + BitsPerBytes - 1) / BitsPerBytes];
            for (int i = 0; i < result.Length; i++)
            {
                const int mostSignificantBitMask = 0x80;
                const int withoutMostSignificantBitMask = 0x7FFFFF7F;
                int workingWord = 0;
                int currentMask = mostSignificantBitMask;
                // The clear mask moves with the current bit, so a false value clears exactly that
                // bit; the result fits in 8 bits, so the conversion never overflows.
                int maskExclud = withoutMostSignificantBitMask;     // Start by removing the most significative bit
                for (int j = i * BitsPerBytes, maxBitIdx = Math.Min(j + BitsPerBytes, boolArray.Length); j < maxBitIdx; j++)
                {
                    if (boolArray[j])
                    {
                        workingWord |= currentMask;
                    }
                    else
                    {
                        workingWord &= maskExclud;
                    }
                    currentMask >>= 1;
                    maskExclud >>= 1;
                }
                result[i] = Convert.ToUInt16(workingWord);
            }
            return result;
        }

        #endregion
    }
}
