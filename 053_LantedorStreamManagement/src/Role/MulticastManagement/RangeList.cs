/*
 * Keeps a sorted list of non-overlapping, inclusive ranges of T and merges or splits them as
 * ranges are added or removed. T is handled only through an IRangeDataHelper, which compares
 * values, steps them by one and builds ranges. Every operation starts with
 * GetRangeMatchingOrPrevious, a binary search that finds the range holding a value or the closest
 * range before it. AddRange then extends or joins ranges, and RemoveRange trims, splits or deletes
 * them, using the indexes that search returns.
 */
namespace Lantedor.StreamManagement.Role.MulticastManagement
{
    using Lantedor.StreamManagement.Role.Interfaces;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The ranges are expected to stay sorted by Start, never overlap, and be merged whenever they
    /// touch. The binary search and the index arithmetic below depend on that order.
    /// </summary>
    public class RangeList<T>
    {
        private readonly IRangeDataHelper<T> m_rangeDataHelper;
        public List<IRange<T>> Ranges { get; private set; }

        public RangeList(IRangeDataHelper<T> rangeDataHelper)
        {
            m_rangeDataHelper = rangeDataHelper;
            Ranges = new List<IRange<T>>();
        }

        /// <summary>
        /// Worked example with ranges [87:97] and [112:127] and AddRange(98:111). Both ends land
        /// after range 0 without being inside a range. The start continues range 0 (97+1) and the
        /// end continues range 1 (111+1=112), so the range is not inserted alone. The code then
        /// removes range 1 and sets range 0's End to 127, leaving [87:127].
        /// </summary>
        public void AddRange(IRange<T> range)
        {
            if (Ranges.Count == 0)
            {
                Ranges.Insert(0, CreateRange(range.Start, range.End));
                return;
            }

            //first 2 bytes of ipAddrees : 233.192
            //block 1    	87:97                           0
            //block 2     112:127                          1

            //SEARCH FOR MATCHING INDEX OF IP IN RANGE OR PREVIOUS INDEX IF NOT IN RANGE
            GetRangeMatchingOrPrevious(range.Start, out int startRangeIndex, out bool startIsInRange);
            int endRangeIndex = startRangeIndex;
            bool endIsInRange = startIsInRange;

            //SEARCH FOR MATCHING INDEX OF IP IN RANGE OR PREVIOUS INDEX IF NOT IN RANGE
            if (!range.Start.Equals(range.End))
            {
                GetRangeMatchingOrPrevious(range.End, out endRangeIndex, out endIsInRange);
            }

            // GetSafeRangeIndex turns a -1 "no previous" result into 0. In that case the start
            // lies below Ranges[0], so it cannot equal Ranges[0].End+1, and the test stays false.
            bool ipRangeStartContinuesExistingRange = AreEqual(range.Start, Increments(Ranges[GetSafeRangeIndex(startRangeIndex)].End));
            // Checks whether the added range ends right before the next stored range starts. The
            // bound check keeps the last range from looking past the end of the list.
            bool ipRangeEndContinuesExistingRange = endRangeIndex < Ranges.Count - 1 && AreEqual(Increments(range.End), Ranges[endRangeIndex + 1].Start);

            // Range is inserted as a new separate range
            if (endRangeIndex - startRangeIndex == 0 && !startIsInRange && !endIsInRange && !ipRangeStartContinuesExistingRange && !ipRangeEndContinuesExistingRange)
            {
                Ranges.Insert(startRangeIndex + 1, CreateRange(range.Start, range.End));
                return;
            }

            // If the start is not inside a range, the range to extend is the next one after the
            // "previous" index.
            var rangeToExpandIndex = startIsInRange ? startRangeIndex : GetSafeRangeIndex(startRangeIndex + 1);

            if (!startIsInRange && !ipRangeStartContinuesExistingRange)
            {
                Ranges[rangeToExpandIndex].Start = range.Start;
            }

            if (!endIsInRange && !ipRangeEndContinuesExistingRange)
            {
                Ranges[endRangeIndex].End = range.End;
            }

            // Ranges from startRangesToRemove onward that are covered or joined are folded into
            // that first range. Its End is then set to the End of the last covered range.
            var startRangesToRemove = startIsInRange || ipRangeStartContinuesExistingRange ? startRangeIndex : startRangeIndex + 1;
            var endRangesToRemove = endIsInRange || !ipRangeEndContinuesExistingRange ? endRangeIndex : endRangeIndex + 1;

            int nbOfraneToRemove = endRangesToRemove - startRangesToRemove;

            //Eleminates all overlaping ranges
            if (nbOfraneToRemove > 0)
            {
                //Copy last range and then remove it
                var end = Ranges[endRangesToRemove].End;
                Ranges.RemoveRange(startRangesToRemove + 1, nbOfraneToRemove);
                Ranges[startRangesToRemove].End = end;
            }
        }

        /// <summary>
        /// Binary search that returns the index of the range containing address with isInRange
        /// true. Otherwise it returns the last range whose Start is below address, or -1 if address
        /// is below every range. With [87:97] and [112:127], the value 100 gives index 0 and
        /// isInRange false, and the value 80 gives -1. With an empty list it returns index 0.
        /// </summary>
        public void GetRangeMatchingOrPrevious(T address, out int index, out bool isInRange)
        {
            var startIndex = 0;
            var endIndex = Math.Max(Ranges.Count - 1, 0);
            isInRange = false;

            do
            {
                var middleIndex = GetMiddleIndex(startIndex, endIndex);

                // Happens only when the list is empty, because endIndex is clamped to 0 and the
                // middle index is then 0.
                if (middleIndex >= Ranges.Count)
                {
                    index = middleIndex;
                    return;
                }

                if (Ranges[middleIndex].IsInRange(address))
                {
                    index = middleIndex;
                    isInRange = true;
                    return;
                }

                if (IsGreaterThan(Ranges[middleIndex].Start, address))
                {
                    endIndex = middleIndex - 1;
                }
                else
                {
                    startIndex = middleIndex + 1;
                }
            } while (startIndex <= endIndex);

            if (endIndex < 0)
            {
                endIndex = 0;
            }

            index = endIndex;

            // The search also ends at index 0 when address lies before the first range, so this
            // check tells that case apart from "after range 0".
            if (index == 0 && IsGreaterThan(Ranges[0].Start, address))
            {
                // no previous value (pointless end test)
                // -1 is understood as "no previous"
                index = -1;
            }
        }

        /// <summary>
        /// True only when both ends fall inside the same stored range, which means every value from
        /// Start to End is present.
        /// </summary>
        public bool IsInRange(IRange<T> range)
        {
            GetRangeMatchingOrPrevious(range.Start, out int startRangeIndex, out bool startInRange);

            if (!range.Start.Equals(range.End))
            {
                GetRangeMatchingOrPrevious(range.End, out int endRangeIndex, out bool endInRange);
                return endRangeIndex == startRangeIndex && startInRange && endInRange;
            }

            return startInRange;
        }

        /// <summary>
        /// Removes every value from Start to End. Depending on where the ends fall, it shrinks a
        /// range, splits one range in two, or deletes the ranges that are fully covered.
        /// </summary>
        public void RemoveRange(IRange<T> range)
        {
            GetRangeMatchingOrPrevious(range.Start, out int startRangeIndex, out bool startIsInRange);
            int endRangeIndex = startRangeIndex;
            bool endIsInRange = startIsInRange;

            if (!range.Start.Equals(range.End))
            {
                GetRangeMatchingOrPrevious(range.End, out endRangeIndex, out endIsInRange);
            }

            // If the start lies below the first range, the call returns without changing anything.
            // It does the same on an empty list.
            if (startRangeIndex < 0 || endRangeIndex < 0 || Ranges.Count == 0)
            {
                return;
            }
            //first 2 bytes of ipAddrees : 233.192
            //block 1     87:103
            //block 2     92:127 ---> single port range

            //Remove (100:100)
            bool rangeStartsAtStartOfList = range.Start.Equals(Ranges[GetSafeRangeIndex(startRangeIndex)].Start);
            bool rangeEndsAtEndOfList = range.End.Equals(Ranges[endRangeIndex].End);

            // Splits one range when the removed part lies strictly inside it. For example,
            // removing 100:100 from [87:127] leaves [87:99] and [101:127].
            if (endRangeIndex - startRangeIndex == 0 && startIsInRange && endIsInRange && !rangeStartsAtStartOfList && !rangeEndsAtEndOfList)
            {
                //Only one range is located in the addresses to remove
                T oldEnd = Ranges[startRangeIndex].End;
                Ranges[startRangeIndex].End = Decrements(range.Start);
                Ranges.Insert(startRangeIndex + 1, CreateRange(Increments(range.End), oldEnd));
                return;
            }

            /*If the range is contained in the first range of ranges,
             * The range will be modified not deleted*/
            if (startIsInRange && !rangeStartsAtStartOfList)
            {
                Ranges[startRangeIndex].End = Decrements(range.Start);
            }

            //Remove (90:90)
            if (endIsInRange && !rangeEndsAtEndOfList)
            {
                Ranges[endRangeIndex].Start = Increments(range.End);
            }

            // Deletion starts after the start range when that range was only trimmed or lies
            // wholly before the removed part. It starts at the range itself when the removal
            // begins exactly at its Start. For example, removing 112:112 from [112:127] moves that
            // range's Start to 113 and deletes nothing.
            int startRangesToRemoveIndex = !rangeStartsAtStartOfList ? startRangeIndex + 1 : startRangeIndex;

            // The end range is kept when its Start was just moved past range.End. Otherwise it is
            // fully covered and is deleted too.
            int endRangesToRemoveIndex = endIsInRange && !rangeEndsAtEndOfList ? endRangeIndex : endRangeIndex + 1;
            int nbOfranesToRemove = endRangesToRemoveIndex - startRangesToRemoveIndex;

            //Eleminates all overlaping ranges
            if (nbOfranesToRemove > 0)
            {
                Ranges.RemoveRange(startRangesToRemoveIndex, nbOfranesToRemove);
            }
        }

        private static int GetMiddleIndex(int startIndex, int endIndex)
        {
            return startIndex + ((endIndex - startIndex) / 2);
        }

        private bool AreEqual(T value1, T value2)
        {
            return m_rangeDataHelper.Compare(value1, value2) == 0;
        }

        private IRange<T> CreateRange(T start, T end)
        {
            return m_rangeDataHelper.CreateRange(start, end);
        }

        private T Decrements(T value)
        {
            return m_rangeDataHelper.Decrements(value);
        }

        /// <summary>
        /// Clamps an index into the list, so -1 "no previous" results and past-the-end indexes can
        /// be used to read a real range.
        /// </summary>
        private int GetSafeRangeIndex(int index)
        {
            if (index >= Ranges.Count)
            {
                return Ranges.Count - 1;
            }
            if (index < 0)
            {
                return 0;
            }
            return index;
        }

        private T Increments(T value)
        {
            return m_rangeDataHelper.Increments(value);
        }

        private bool IsGreaterThan(T value, T comparer)
        {
            return m_rangeDataHelper.Compare(value, comparer) > 0;
        }
    }
}
