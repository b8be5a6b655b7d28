/*
 * Merges two lists of time intervals, with the first list taking precedence. Its intervals are
 * kept as they are, and the gaps before, between and after them are filled with the parts of the
 * second list's intervals that fall inside each gap. MergeInternal walks the first list and asks
 * FindSequences about each gap. FindSequences locates a starting point in the second list by
 * binary search, and GetEquivalentSequence cuts intervals to the gap. MergeAll folds any number of
 * lists through Merge from left to right.
 */
namespace GarvoNo.Sdk.Playback
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class SequenceMerger
    {
        #region Public Methods and Operators

        /// <summary>
        /// If either list is empty, the other argument itself is returned. Otherwise the second
        /// list is needed as a List for BinarySearch and is copied only when it is not one already.
        /// </summary>
        public static IList<Sequence> Merge(this IList<Sequence> firstSequence, IList<Sequence> secondSequence)
        {
            if (firstSequence.Count == 0)
            {
                return secondSequence;
            }

            if (secondSequence.Count == 0)
            {
                return firstSequence;
            }

            var seqList = secondSequence as List<Sequence> ?? new List<Sequence>(secondSequence);

            return MergeInternal(firstSequence, seqList).ToList();
        }

        /// <summary>
        /// Merge is applied from left to right, so earlier lists win where they overlap; an empty
        /// argument array makes Aggregate throw InvalidOperationException.
        /// </summary>
        public static IList<Sequence> MergeAll(params IList<Sequence>[] sequenceList)
        {
            return sequenceList.Aggregate(Merge).ToList();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Yields the parts of the second list's intervals that overlap the given gap, starting
        /// from where BinarySearch places the gap.
        /// </summary>
        private static IEnumerable<Sequence> FindSequences(List<Sequence> inputSequence, Sequence sequenceToFind)
        {
            var location = inputSequence.BinarySearch(sequenceToFind);
            if (location >= 0)
            {
                foreach (var foundSequence in GetEquivalentSequence(inputSequence, location, sequenceToFind))
                {
                    yield return foundSequence;
                }
            }
            else
            {
                // A miss gives the insertion index. Stepping back one includes an interval that
                // starts before the gap but may reach into it; if that interval starts at or after
                // the gap's end, nothing overlaps.
                var seqIndex = ~location;

                if (seqIndex > 0)
                {
                    seqIndex--;
                }

                if (inputSequence[seqIndex].Start >= sequenceToFind.End)
                {
                    yield break;
                }

                foreach (var foundSequence in GetEquivalentSequence(inputSequence, seqIndex, sequenceToFind))
                {
                    yield return foundSequence;
                }
            }
        }

        /// <summary>
        /// Walks forward from index while intervals start before the gap's end, and the interval at
        /// index is always examined. Intervals wholly inside the gap are returned as they are,
        /// others as a copy cut to the overlap, and intervals with no overlap are skipped.
        /// </summary>
        private static IEnumerable<Sequence> GetEquivalentSequence(IList<Sequence> inputSequence, int index, ISequence sequenceToFind)
        {
            do
            {
                var foundSequence = inputSequence[index];

                if (foundSequence.Start >= sequenceToFind.Start && foundSequence.End <= sequenceToFind.End)
                {
                    yield return foundSequence;
                }
                else
                {
                    var end = Min(foundSequence.End, sequenceToFind.End);
                    var begin = Max(foundSequence.Start, sequenceToFind.Start);

                    if (end > begin)
                    {
                        var newSequence = new Sequence(foundSequence);
                        newSequence.End = end;
                        newSequence.Start = begin;
                        yield return newSequence;
                    }
                }

                index++;
            }
            while (index < inputSequence.Count && inputSequence[index].Start < sequenceToFind.End);
        }

        private static DateTime Max(DateTime dateTime1, DateTime dateTime2)
        {
            return dateTime1 > dateTime2 ? dateTime1 : dateTime2;
        }

        /// <summary>
        /// Example: a first list of 10:00 to 10:10 and a second list of 09:55 to 10:20 yield 09:55
        /// to 10:00 cut from the second list, then 10:00 to 10:10, then 10:10 to 10:20 cut from the
        /// second list.
        /// </summary>
        private static IEnumerable<Sequence> MergeInternal(IEnumerable<Sequence> firstSequence, List<Sequence> secondSequence)
        {
            // The first element of each list is taken as its earliest interval and the last
            // element as its latest.
            var firstSequenceStarTime = firstSequence.First().Start;
            var secondSequenceStartTime = secondSequence.First().Start;
            var lastInputSequenceEndTime = firstSequence.Last().End;
            var lastSequenceTomergeEndTime = secondSequence.Last().End;

            // Filling starts at the earlier of the two first starts, so second-list intervals
            // before the first list are kept.
            var start = Min(firstSequenceStarTime, secondSequenceStartTime);

            foreach (var sequence in firstSequence)
            {
                if (sequence.Start > start)
                {
                    var newSequence = new Sequence { Start = start, End = sequence.Start };
                    foreach (var foundSequence in FindSequences(secondSequence, newSequence))
                    {
                        yield return foundSequence;
                    }
                }

                yield return sequence;

                // The next gap opens where this interval ends.
                start = sequence.End;
            }

            // A tail gap is filled only when the second list ends later than the first.
            if (lastInputSequenceEndTime >= lastSequenceTomergeEndTime)
            {
                yield break;
            }

            var lastSequence = new Sequence { Start = lastInputSequenceEndTime, End = lastSequenceTomergeEndTime };
            foreach (var foundSequence in FindSequences(secondSequence, lastSequence))
            {
                yield return foundSequence;
            }
        }

        private static DateTime Min(DateTime dateTime1, DateTime dateTime2)
        {
            return dateTime1 < dateTime2 ? dateTime1 : dateTime2;
        }

        #endregion
    }
}
