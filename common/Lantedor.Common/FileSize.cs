using System.Globalization;

namespace Lantedor
{
    /// <summary>A number of bytes, written in the largest unit that keeps it at 1 or more (B, KB, MB, GB, TB; 1 KB = 1024 B).</summary>
    public struct FileSize
    {
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        private FileSize(long bytes)
        {
            Bytes = bytes;
        }

        public long Bytes { get; }

        public static FileSize FromBytes(long bytes) => new FileSize(bytes);

        public override string ToString()
        {
            double value = Bytes;
            int unit = 0;
            while (System.Math.Abs(value) >= 1024 && unit < Units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString(unit == 0 ? "0" : "0.##", CultureInfo.InvariantCulture) + " " + Units[unit];
        }
    }
}
