using System.Collections;
using Lantedor.Synergis.Common.Interfaces.Video.EventArgs;
using Xunit;

namespace Tests.VideoModule
{
    // The motion view skips a motion map with no motion that equals the previous one, and reads blocks row by row.
    public class MotionMapTests
    {
        [Fact]
        public void Maps_are_equal_only_with_the_same_size_and_blocks_and_blocks_are_read_row_by_row()
        {
            var map = new MotionMap();
            map.SetMapDimensions(4, 2);
            map.SetMotion(6, true);
            Assert.True(map.IsMotion(2, 1));
            Assert.False(map.IsMotion(1, 1));
            Assert.Equal(1, map.TotalMotionBlockCount);

            var same = new MotionMap(4, 2, new BitArray(map.Values));
            Assert.True(map.Equals(same));
            same.SetMotion(0, true);
            Assert.False(map.Equals(same));
            Assert.False(map.Equals(new MotionMap(2, 4, new BitArray(map.Values))));

            map.SetAll(false);
            Assert.Equal(0, map.TotalMotionBlockCount);
        }
    }
}
