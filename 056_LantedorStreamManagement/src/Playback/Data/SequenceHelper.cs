using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Video.IO;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// Extensions methods for sequence related functions
    /// </summary>
    public static class SequenceHelper
    {
        /// <summary>
        /// Solve sequences overlap by passing in an ordered predicate list as the merge order
        /// </summary>
        /// <param name="sequences">Sequences to process</param>
        /// <param name="predicates">Ordered list of predicates that dictates the merge order.</param>
        /// <returns>Sequence list without any overlap.</returns>
        public static IEnumerable<Sequence> EliminateOverlaps(this IEnumerable<Sequence> sequences, IList<Func<Sequence, bool>> predicates)
        {
            // Split sequence collection based on predicate list
            var splitSequences = new List<IList<Sequence>>();
            // The input is enumerated once here, so a lazy source is not evaluated again by the
            // predicate loop.
            var remaining = sequences.ToList();
            foreach (Func<Sequence, bool> func in predicates)
            {
                // Each sequence lands in the group of the first predicate it matches, so a
                // sequence matching several predicates is only taken by the earliest one.
                var lookup = remaining.ToLookup(func);
                splitSequences.Add(lookup[true].ToList());
                remaining = lookup[false].ToList();
            }
            // Sequences matching no predicate form the lowest-priority group, which keeps every
            // input sequence in play.
            splitSequences.Add(remaining.ToList());

            // Holds every time range already given to a higher-priority group; later groups can
            // only claim time outside it.
            List<DateTimeRange> previouslyAddedRange = new List<DateTimeRange>();
            List<DateTimeRange> completementaryTimes = new List<DateTimeRange>();
            IEnumerable<Sequence> mergedSequence = new List<Sequence>();

            // Groups are handled in predicate order, so earlier groups win any overlap.
            foreach (var splitSequence in splitSequences.Where(x => x.Any()))
            {
                // Cache some other value needed for the comparison outside of the linq expression
                Guid sourceGuid = splitSequence.First().SourceGuid;
                // Every output period of a group takes its source, type, encryption and archiver
                // from the group's first sequence, so a group is expected to share these values.
                SequenceSourceType sourceType = splitSequence.First().SequenceSourceType;
                bool encrypted = splitSequence.First().Encrypted;

                // Always assume that all sequence have the same source and the same type, so we can optimize this by caching the values.
                Source source = splitSequence.First().UniqueSource;
                Guid archiverId = splitSequence.First().ArchiverGuid;

                // The parts of this group's ranges not yet covered by earlier groups. For example,
                // with 10:00-10:30 already taken and a group range of 10:15-11:00, only
                // 10:30-11:00 is added.
                completementaryTimes = previouslyAddedRange.Complement(splitSequence.Select(x => new DateTimeRange(x.StartTime, x.EndTime)).ToList());

                // Concat builds a deferred chain that reads completementaryTimes when enumerated;
                // each pass assigns that variable a new list rather than changing the old one, so
                // each stage keeps its own periods.
                mergedSequence = mergedSequence.Concat(completementaryTimes.Select(x => new Sequence
                {
                    SourceGuid = sourceGuid,
                    SequenceSourceType = sourceType,
                    StartTime = x.StartTime,
                    EndTime = x.EndTime,
                    Encrypted = encrypted,
                    UniqueSource = source,
                    ArchiverGuid = archiverId
                }));

                // Later groups must not reuse time handed to this group.
                previouslyAddedRange.AddRange(completementaryTimes);
            }

            // The result is in group order, not time order; callers that need time order sort it
            // afterwards, as Accumulate does.
            return mergedSequence;
        }

        /// <summary>
        /// Accumulate sequences using a given predicate.
        /// </summary>
        public static IEnumerable<Sequence> Accumulate(this IEnumerable<Sequence> sequences,
            Func<Sequence, Sequence, bool> predicate)
        {
            // Sequences are joined in time order; a sequence is never checked against any sequence
            // except the current accumulator.
            var result = new List<Sequence>();
            Sequence accumulator = null;

            foreach (Sequence sequence in sequences.OrderBy(x => x.StartTime).ToList())
            {
                // The first sequence only starts the accumulator.
                if (accumulator == null)
                    //Assign accumulator
                    accumulator = sequence;

                else if (predicate(accumulator, sequence))
                {
                    //Accumulate
                    accumulator.EndTime = sequence.EndTime;
                }
                else
                {
                    //Return accumulator and assign new instance as accumulator
                    result.Add(accumulator);

                    // The accumulator and a joined sequence are the same instances as the input,
                    // so input objects can have their EndTime changed.
                    accumulator = sequence;
                }
            }

            // Empty input gives an empty result.
            if (accumulator != null)
            {
                result.Add(accumulator);
            }

            return result;
        }

        /// <summary>
        /// Accumulate sequences using a their built in Encrypted property.
        /// NOTE : This default accumulator assume NO overlaps in the sequences.
        /// </summary>
        public static IEnumerable<Sequence> AccumulateByEncryption(this IEnumerable<Sequence> sequences)
        {
            // Overlaps are removed first, with encrypted time taking priority, so that joining
            // adjacent periods cannot produce overlapping output.
            IEnumerable<Sequence> mergedSequence = sequences.EliminateOverlaps(new List<Func<Sequence, bool>>
            {
                { x => x.Encrypted }
            });
            // Neighbouring periods with the same encryption state are joined; a gap between them
            // does not stop the join.
            return mergedSequence.Accumulate((x, y) => x.Encrypted == y.Encrypted);
        }

        /// <summary>
        /// Accumulate sequences using their built in Encrypted property and SourceType property.
        /// NOTE : This default accumulator assume NO overlaps in the sequences.
        /// </summary>
        public static IEnumerable<Sequence> AccumulateByEncryptionAndSourceType(this IEnumerable<Sequence> sequences)
        {
            // Priority order: encrypted archiver, encrypted unit, plain archiver, plain unit, then
            // anything left over.
            IEnumerable<Sequence> mergedSequence = sequences.EliminateOverlaps(new List<Func<Sequence, bool>>
            {
                { x => x.Encrypted && x.SequenceSourceType == SequenceSourceType.Archiver },
                { x => x.Encrypted && x.SequenceSourceType == SequenceSourceType.Unit },
                { x => !x.Encrypted && x.SequenceSourceType == SequenceSourceType.Archiver },
                { x => !x.Encrypted && x.SequenceSourceType == SequenceSourceType.Unit },
            });
            // Neighbours are joined only when both encryption and source type are the same.
            return mergedSequence.Accumulate((x, y) => x.Encrypted == y.Encrypted && x.SequenceSourceType == y.SequenceSourceType);
        }

        /// <summary>
        /// Merges sequences based on a predicate. The predicate is used to prioritize which sequence is prioritize most.
        /// This is used for the Query Recording state and serve to show priorites.
        /// </summary>
        /// <param name="sequences"></param>
        /// <returns></returns>
        public static IEnumerable<Sequence> MergeByEncryption(this IEnumerable<Sequence> sequences)
        {
            // Unlike AccumulateByEncryption, the result is neither sorted nor joined.
            return sequences.EliminateOverlaps(new List<Func<Sequence, bool>>
            {
                { x => x.Encrypted }
            });
        }

        /// <summary>
        /// Fill the current sequences with the second sequences by iterating through one parent sequence at a time.
        /// On each pass, find the overlap with the second sequence and construct a new sequence using the overlapping
        /// sequence.
        /// </summary>
        public static IList<Sequence> Fill(this IList<Sequence> firstSequence, IList<Sequence> secondSequence)
        {
            // Both lists are required; an empty list is accepted and handled below.
            Guard.ArgumentNotNull(firstSequence, "firstSequence");
            Guard.ArgumentNotNull(secondSequence, "secondSequence");

            if (firstSequence.Count == 0)
            {
                // A copy is returned, so the caller never gets back the same list instance it
                // passed in.
                return secondSequence.ToList();
            }

            if (secondSequence.Count == 0)
            {
                return firstSequence.ToList();
            }

            // A List is needed for BinarySearch. It is reused when the caller already has one;
            // otherwise the data is copied.
            List<Sequence> list = secondSequence as List<Sequence> ?? new List<Sequence>(secondSequence);

            // FillInternal expects both lists sorted by time and the second list ordered by
            // Sequence's comparer, because it is searched by binary search.
            return FillInternal(firstSequence, list).ToList();
        }

        /// <summary>
        /// Lists are filled from left to right: the first list has the highest priority and each
        /// later list only fills the gaps left so far.
        /// </summary>
        public static IList<Sequence> FillAll(params IList<Sequence>[] sequenceList)
        {
            // Aggregate throws on an empty argument list, because it is called without a seed.
            return sequenceList.Aggregate(Fill).ToList();
        }

        /// <summary>
        /// Create a list of Sequences from a list of IG64Event
        /// </summary>
        /// <param name="events">List of IG64Events to convert</param>
        public static IEnumerable<Sequence> GetSequences(this IEnumerable<IG64Event> events)
        {
            Sequence seq = null;
            // Only recording-state events are used. A Value of 0 marks an end, and any other value
            // is treated as a start when no period is open.
            foreach (IG64Event e in events.OrderBy(x => x.Timestamp).Where(x => x.Type == ArchiverEventType.RecordingState || x.Type == ArchiverEventType.RecordingStateEncrypted))
            {
                // No period is open.
                if (seq == null)
                {
                    //if it's and end event, let's make an empty sequence
                    if (e.Value == 0)
                        yield return new Sequence() { EndTime = e.Timestamp, Encrypted = e.Type == ArchiverEventType.RecordingStateEncrypted };

                    //if its real start event, start the sequence
                    else
                        seq = new Sequence() { StartTime = e.Timestamp, Encrypted = e.Type == ArchiverEventType.RecordingStateEncrypted };
                }
                else
                {
                    //if its real start event, then we might have lost an end event between, lets' save the sequence and then start a new one
                    if (e.Value == 1)
                    {
                        // Two starts in a row: the open period is returned without an EndTime, and
                        // the new one starts.
                        yield return seq;
                        seq = new Sequence() { StartTime = e.Timestamp, Encrypted = e.Type == ArchiverEventType.RecordingStateEncrypted };
                    }
                    else
                    {
                        //if it's an end event, lets' save the current sequence
                        seq.EndTime = e.Timestamp;
                        yield return seq;
                        // Clearing the open period makes the next event begin a new period.
                        seq = null;
                    }
                }
            }

            //if last event was a start event, the last sequence won't be saved
            if (seq != null)
            {
                // A start with no later end gives a period with no EndTime.
                yield return seq;
            }
        }

        private static IEnumerable<Sequence> FindSequences(List<Sequence> inputSequence, Sequence sequenceToFind)
        {
            // A match depends on Sequence's comparison, so a non-negative index can be any
            // overlapping element instead of the first.
            int index = inputSequence.BinarySearch(sequenceToFind);
            //We found an item that overlaps the toFind sequence
            if (index >= 0)
            {
                foreach (Sequence sequence in GetEquivalentSequence(inputSequence, index, sequenceToFind))
                {
                    yield return sequence;
                }
            }
            else
            {
                //didn't find a perfect sequence, using index of another that will start before the 
                //sequence we are seeking.
                int bitwiseComplement = ~index;

                //bitwiseComplement is the next available index.  We need to go back one to start before hand.
                if (bitwiseComplement > 0)
                    bitwiseComplement--;

                //no sequences found
                if (inputSequence[bitwiseComplement].StartTime >= sequenceToFind.EndTime)
                {
                    // The element just before the insertion point starts at or after the gap's
                    // end, so nothing overlaps the gap.
                    yield break;
                }

                foreach (Sequence sequence in GetEquivalentSequence(inputSequence, bitwiseComplement, sequenceToFind))
                {
                    yield return sequence;
                }
            }
        }

        /// <summary>
        /// Walks forward from index while sequences still start before the range ends; the element
        /// at index is always visited once, even if it does not overlap.
        /// </summary>
        private static IEnumerable<Sequence> GetEquivalentSequence(IList<Sequence> inputSequence, int index, IDateTimeRange sequenceToFind)
        {
            //Return all items that overlap the sequence
            do
            {
                Sequence foundSequence = inputSequence[index];
                // Sequences that lie fully inside the range are returned as the same instances,
                // not as copies.
                if (foundSequence.StartTime >= sequenceToFind.StartTime && foundSequence.EndTime <= sequenceToFind.EndTime)
                {
                    //Return the entire sequence in we have only 1 overlap
                    yield return foundSequence;
                }
                else
                {
                    //Return the overlapping part only
                    DateTime endTime = Min(foundSequence.EndTime, sequenceToFind.EndTime);
                    // The overlap is clipped to the range. For example, 09:50-10:20 checked
                    // against 10:00-10:10 gives 10:00-10:10.
                    DateTime startTime = Max(foundSequence.StartTime, sequenceToFind.StartTime);
                    // Zero-length or empty overlaps are dropped.
                    if (endTime > startTime)
                    {
                        // Construct a simple sequence to return.  It is temporary and will not be saved back to GLM.
                        Sequence sequence = new Sequence
                        {
                            DatabaseId = foundSequence.DatabaseId, //This is required for the VFC update logic
                            EndTime = endTime,
                            SourceGuid = foundSequence.SourceGuid,
                            StartTime = startTime,
                            SequenceSourceType = foundSequence.SequenceSourceType
                        };
                        yield return sequence;
                    }
                }
                // The loop depends on the list being sorted by StartTime so it can stop early.
                index++;
            } while (index < inputSequence.Count && inputSequence[index].StartTime < sequenceToFind.EndTime);

        }

        private static DateTime Max(DateTime dateTime1, DateTime dateTime2)
        {
            return dateTime1 > dateTime2 ? dateTime1 : dateTime2;
        }

        /// <summary>
        /// Each gap before a first-list sequence is filled from the second list, and the first-list
        /// sequence follows it, so the output stays in time order when the first list is sorted.
        /// </summary>
        private static IEnumerable<Sequence> FillInternal(IEnumerable<Sequence> firstSequence, List<Sequence> secondSequence)
        {
            //Determine start 
            DateTime parentSeqStartTime = firstSequence.First().StartTime;
            DateTime firstFillSeqStartTime = secondSequence.First().StartTime;
            DateTime lastInputSequenceEndTime = firstSequence.Last().EndTime;
            DateTime lastSequenceTomergeEndTime = secondSequence.Last().EndTime;
            // Starting at the earliest start time of the two lists lets second-list data before
            // the first parent sequence fill the leading gap.
            DateTime lastProcessedTime = Min(parentSeqStartTime, firstFillSeqStartTime);
            //Go through each parent sequence in order
            foreach (Sequence parentSequence in firstSequence)
            {
                //Before we insert the parent sequence we need to fill the gap between this
                //sequence and the last sequence
                if (parentSequence.StartTime > lastProcessedTime)
                {
                    Sequence gap = new Sequence { StartTime = lastProcessedTime, EndTime = parentSequence.StartTime };
                    foreach (Sequence sequence in FindSequences(secondSequence, gap))
                    {
                        yield return sequence;
                    }
                }

                //Insert the parent sequence
                yield return parentSequence;

                //The next sequence should start after the parent sequence we just inserted
                lastProcessedTime = parentSequence.EndTime;
            }

            //The last parent sequence was inserted.  Check whether we may have a gap at the end of the 
            //last parent sequence
            if (lastInputSequenceEndTime >= lastSequenceTomergeEndTime)
            {
                // If the first list runs as long as the second or longer, there is no trailing gap
                // to fill.
                yield break;
            }

            Sequence lastGap = new Sequence { StartTime = lastInputSequenceEndTime, EndTime = lastSequenceTomergeEndTime };
            foreach (Sequence sequence in FindSequences(secondSequence, lastGap))
            {
                yield return sequence;
            }
        }

        private static DateTime Min(DateTime dateTime1, DateTime dateTime2)
        {
            return dateTime1 < dateTime2 ? dateTime1 : dateTime2;
        }
    }
}
