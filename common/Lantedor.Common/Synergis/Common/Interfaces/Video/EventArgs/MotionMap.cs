// Written from its callers in 054 (the motion view and the video viewer): a camera's motion blocks, a grid of
// Width x Height blocks read row by row (block i is at column i % Width, row i / Width), each on (motion, or
// in the mask) or off.
using System.Collections;

namespace Lantedor.Synergis.Common.Interfaces.Video.EventArgs
{
    public class MotionMap
    {
        public MotionMap()
        {
            Values = new BitArray(0);
        }

        public MotionMap(int width, int height, BitArray values)
        {
            Width = width;
            Height = height;
            Values = values;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>The blocks, row by row.</summary>
        public BitArray Values { get; private set; }

        /// <summary>Why the map could not be made (None for a good map).</summary>
        public MotionDetectionError Error { get; set; }

        public int TotalBlockCount => Width * Height;

        /// <summary>How many blocks are on.</summary>
        public int TotalMotionBlockCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < Values.Length; i++)
                {
                    if (Values.Get(i))
                        count++;
                }
                return count;
            }
        }

        /// <summary>Gives the map a new size, every block off.</summary>
        public void SetMapDimensions(int width, int height)
        {
            Width = width;
            Height = height;
            Values = new BitArray(width * height);
        }

        public void SetMotion(int index, bool value)
        {
            Values.Set(index, value);
        }

        public void SetAll(bool value)
        {
            Values.SetAll(value);
        }

        public bool IsMotion(int x, int y)
        {
            return Values.Get(y * Width + x);
        }

        /// <summary>Two maps are equal when they have the same size, error and blocks.</summary>
        public override bool Equals(object obj)
        {
            var other = obj as MotionMap;
            if (other == null || other.Width != Width || other.Height != Height || other.Error != Error || other.Values.Length != Values.Length)
                return false;
            for (int i = 0; i < Values.Length; i++)
            {
                if (Values.Get(i) != other.Values.Get(i))
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return (Width * 397) ^ Height ^ TotalMotionBlockCount;
        }
    }
}
