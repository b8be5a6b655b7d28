// Written from its callers in 048 (TileLayout): the grids a monitoring page can take.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A grid of rows by columns tiles; two patterns of the same grid are equal.</summary>
    [DataContract(Name = "TilePattern")]
    public class TilePattern : ITilePattern, IEquatable<TilePattern>
    {
        private static readonly List<ITilePattern> s_patterns = new List<ITilePattern>
        {
            new TilePattern(1, 1), new TilePattern(1, 2), new TilePattern(2, 2), new TilePattern(2, 3),
            new TilePattern(3, 3), new TilePattern(3, 4), new TilePattern(4, 4), new TilePattern(4, 5),
            new TilePattern(5, 5), new TilePattern(5, 6), new TilePattern(6, 6),
        };

        public TilePattern(int rows, int columns)
        {
            Rows = rows;
            Columns = columns;
        }

        /// <summary>Gets the patterns offered, from the fewest tiles to the most.</summary>
        public static IList<ITilePattern> Patterns { get { return s_patterns; } }

        /// <summary>Gets the pattern of one tile.</summary>
        public static TilePattern SinglePattern { get { return (TilePattern)s_patterns[0]; } }

        [DataMember(Name = "Rows")]
        public int Rows { get; private set; }

        [DataMember(Name = "Columns")]
        public int Columns { get; private set; }

        public int Count { get { return Rows * Columns; } }

        /// <summary>The smallest offered pattern with at least the given number of tiles (the largest when none has).</summary>
        public static TilePattern GetDefaultPattern(int tileCount)
        {
            return (TilePattern)(s_patterns.FirstOrDefault(p => p.Count >= tileCount) ?? s_patterns[s_patterns.Count - 1]);
        }

        public bool Equals(TilePattern other)
        {
            return other != null && other.Rows == Rows && other.Columns == Columns;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TilePattern);
        }

        public override int GetHashCode()
        {
            return Rows * 31 + Columns;
        }

        public override string ToString()
        {
            return Rows + "x" + Columns;
        }
    }
}
