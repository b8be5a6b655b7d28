using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming;
using Lantedor.StreamManagement.Playback.Data;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Playback.Managers
{
    /// <summary>
    /// Wrapper around a list with safe insertion and removal of items.
    /// </summary>
    internal class PlaybackSequenceListCache<TLocation> : IDisposable
        where TLocation : class
    {
        #region "Declarations"
        private readonly string m_friendlyName;

        private DateTimeRange m_currentDataRange;

        private SortedDictionary<Sequence, PlaybackSource<TLocation>> m_currentResultsSet;

        private LinkedList<PlaybackSourceSwitch<TLocation>> m_archiversSwitchList = new LinkedList<PlaybackSourceSwitch<TLocation>>();

        /// <summary>
        /// Note that this property must have "internal" access because the threshold configured will be
        /// read back into the UI to let the user know the value that will be used.
        /// It also needs to be settable because we want to zero this value out when handling a playback
        /// request that is more than HeavyRequestThresholdInHours in the future. This is to to do a prompt
        /// exit. See SequenceListManager.ProcessDataForCurrentRequest().
        /// </summary>
        internal int MinimumSequenceLengthInMilliseconds { get; set; }

        internal int MillisecondsToIgnoreOverlap { get; set; }

        internal int MillisecondsToIgnoreOverlapForDiscarding { get; set; }

        public const int DefaultMinimumSequenceLengthInMilliseconds = 2000;

        public const int DefaultMillisecondsToIgnoreOverlap = 5000;

        public const int DefaultMillisecondsToIgnoreOverlapForDiscarding = 3000;

        #endregion

        private IInstanceLogger Logger { get; set; }

        #region constructors

        public PlaybackSequenceListCache(string friendlyName)
        {
            SequencesBySourceSyncLock = new object();
            MillisecondsToIgnoreOverlap = DefaultMillisecondsToIgnoreOverlap;
            MillisecondsToIgnoreOverlapForDiscarding = DefaultMillisecondsToIgnoreOverlapForDiscarding;
            MinimumSequenceLengthInMilliseconds = DefaultMinimumSequenceLengthInMilliseconds;

            m_friendlyName = friendlyName;
            Logger = GlobalLogManager.CreateInstanceLogger(this, friendlyName);
            Clear();
        }


        #endregion constructors
        #region Public methods

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool m_isDisposed;

        private void Dispose(bool disposing)
        {
            if (m_isDisposed == false)
            {
                if (disposing)
                {
                    // Dispose Managed Rources
                    Logger.Dispose();
                }
                m_isDisposed = true;
            }
        }

        #endregion



        public void Clear()
        {
            m_currentDataRange = new DateTimeRange();
            // The results set is replaced under the lock, so readers holding
            // SequencesBySourceSyncLock never see it half built. m_currentDataRange is reset
            // outside the lock.
            lock (SequencesBySourceSyncLock)
            {
                m_currentResultsSet = new SortedDictionary<Sequence, PlaybackSource<TLocation>>(s_dateTimeRangeComparer);
            }
        }

        /// <summary>
        /// Method to optmize requests for archiver segments and data based on what we might already have
        /// </summary>
        /// <param name="initialRequest">Requested range</param>
        /// <returns>The request ranges to send to the archiver; an empty list when we already have the data</returns>
        public List<SequenceRangeRequest> GetOptimizedRangeToGet(IDateTimeRange initialRequest)
        {
            bool badCache = false;

            Logger.TraceInformation("GetOptimizedRangeToGet BEGIN>> Initial request is : {0}", initialRequest.ToString(true));
            var toReturn = new List<SequenceRangeRequest>();
            SequenceRangeRequest modifiedRequestRange = null;

            // With no known range, the whole request is passed through unchanged.
            if (m_currentDataRange.StartTime == DateTime.MinValue || m_currentDataRange.EndTime == DateTime.MinValue)
            {
                toReturn.Add(new SequenceRangeRequest(initialRequest));
                Logger.TraceInformation("GetOptimizedRangeToGet>> Modified request is : {0}", toReturn[0].ToString(true));
                return toReturn; 
            }

            //Is requested range totally contained in current data?
            if ((m_currentDataRange.StartTime <= initialRequest.StartTime) &&
                (m_currentDataRange.EndTime >= initialRequest.EndTime))
            {
                Logger.TraceInformation("GetOptimizedRangeToGet>> Ignore request, data is already retrieved.");
                return toReturn;
            }
            else if (m_currentDataRange.StartTime <= initialRequest.StartTime && m_currentDataRange.EndTime <= initialRequest.EndTime)
            {
                modifiedRequestRange = new SequenceRangeRequest(new DateTimeRange(m_currentDataRange.EndTime, initialRequest.EndTime));
            }
            else if (m_currentDataRange.StartTime >= initialRequest.StartTime && m_currentDataRange.EndTime >= initialRequest.EndTime)
            {
                // If we are going back of more thant 1 hours, just delete the cache.
                if ((m_currentDataRange.StartTime - initialRequest.StartTime).TotalHours < 1)
                {
                    //Get an addtional hour of data for future increments
                    modifiedRequestRange = new SequenceRangeRequest(new DateTimeRange(m_currentDataRange.StartTime - TimeSpan.FromHours(1), m_currentDataRange.StartTime));
                }
                else
                {
                    modifiedRequestRange = new SequenceRangeRequest(initialRequest);
                    modifiedRequestRange.ClearCacheOnRequestCompleted = true;
                    badCache = true;
                }
            }
            else if (m_currentDataRange.StartTime > initialRequest.EndTime)
            {
                modifiedRequestRange = new SequenceRangeRequest(initialRequest);
                modifiedRequestRange.ClearCacheOnRequestCompleted = true;
                badCache = true;
            }
            else if (m_currentDataRange.EndTime < initialRequest.StartTime)
            {
                modifiedRequestRange = new SequenceRangeRequest(initialRequest);
                modifiedRequestRange.ClearCacheOnRequestCompleted = true;
                badCache = true;
            }
            else if (m_currentDataRange.StartTime > initialRequest.StartTime && m_currentDataRange.EndTime < initialRequest.EndTime)
            {
                modifiedRequestRange = new SequenceRangeRequest(initialRequest);
                modifiedRequestRange.ClearCacheOnRequestCompleted = true;
                badCache = true;
            }

            if (badCache)
            {
                // The range is reset right away, so requests made before the data arrives are not
                // narrowed against stale coverage.
                m_currentDataRange = new DateTimeRange(DateTime.MinValue, DateTime.MinValue);
            }

            // This covers any combination the branches above miss: the request is sent unchanged.
            modifiedRequestRange = modifiedRequestRange ?? new SequenceRangeRequest(initialRequest);
            toReturn.Add(modifiedRequestRange);

            Logger.TraceInformation("GetOptimizedRangeToGet END>> Modified request is : {0}", toReturn[0].ToString(true));
            return toReturn; 
        }

        /// <summary>
        /// Puts back together the results that were obtained from each target uri
        /// </summary>
        /// <param name="associatedRequestRange">The range of data we asked for before we try to merge intersection in previous 
        /// results</param>
        /// <param name="results">Dictionary containing Keys being the uri and Values being the list of Ranges at that Uri</param>
        public void ProcessNewData(Dictionary<PlaybackSource<TLocation>, List<Sequence>> results, IDateTimeRange associatedRequestRange)
        {
            Logger.TraceInformation("ProcessNewData BEGIN>> Processing results for request with range : {0}", associatedRequestRange.ToString(true));

            var sources = results.Keys.ToList();

            // The servers are processed as a chain in dictionary order. Server i+1 keeps only the
            // parts of its segments not covered by server i. Because each list is replaced before
            // the next step, server i+2 is masked only by what is left of i+1, not by server i.
            // With a single server the loop does not run.
            for (int i = 0; i < results.Count - 1; i++)
            {
                //This is the result of the set of the next recording segment server existing room for this recording server
                var refrenceList = results[sources[i]].Cast<IDateTimeRange>().ToList();

                //results for the next archiver to be added to the global results set but without the existing segment from the current archiver
                var filteredResult = DateTimeRangeHelper.TrimListWithMasksInverted(results[sources[i + 1]].Cast<IDateTimeRange>().ToList(), refrenceList);

                var toBeAdded = new List<Sequence>();
                foreach (var range in filteredResult)
                {
                    // get the sequence info in the previous list
                    Sequence existingSequence = results[sources[i + 1]].FirstOrDefault(x => x.StartTime <= range.StartTime &&
                                                                                            x.EndTime >= range.StartTime);
                    if (existingSequence != null)
                    {
                        var sequenceToAdd = new Sequence(existingSequence);
                        sequenceToAdd.StartTime = range.StartTime;
                        sequenceToAdd.EndTime = range.EndTime;
                        toBeAdded.Add(sequenceToAdd);
                    }
                }
                // This replaces the caller's list in the results dictionary, so the caller sees
                // the trimmed lists after the call.
                results[sources[i + 1]] = toBeAdded;
            }

            lock (SequencesBySourceSyncLock)
            {
                // The reversed copy holds the same Sequence instances as m_currentResultsSet.
                // Changes made through it during merging therefore apply to the cache too.
                var reversedResults = (m_currentResultsSet == null || m_currentResultsSet.Count == 0) ? new SortedDictionary<Sequence, PlaybackSource<TLocation>>(new DateTimeRangeReverseComparer()) : new SortedDictionary<Sequence, PlaybackSource<TLocation>>(m_currentResultsSet, new DateTimeRangeReverseComparer());

                foreach (var retrievedFrom in results.Keys)
                {
                    var currentList = new List<Sequence>(results[retrievedFrom]);
                    currentList.Sort(DateTimeRange.DateTimeRangeComparison);

                    foreach (var sequence in currentList)
                    {
                        CheckOverlapAndAddSequence(sequence, retrievedFrom, reversedResults);
                    }
                }

                // This runs after merging, so any cached entries whose source did not answer this
                // request are removed, including ones just merged into. A server missing from
                // results loses all of its cached segments.
                CleanUpCacheIfResultsFromUriAreMissing(results);

                // A range of MinValue to MinValue means empty or invalidated. It is only rebuilt
                // when the cache actually holds segments. Otherwise it stays empty, and the next
                // request asks for the full range.
                if (m_currentDataRange.StartTime == DateTime.MinValue && m_currentDataRange.EndTime == DateTime.MinValue)
                {
                    if (m_currentResultsSet.Count > 0)
                    {
                        if (associatedRequestRange.StartTime == DateTime.MinValue)
                        {
                            // A request starting at MinValue means "from the beginning", so the
                            // start comes from the cached data rather than from the request.
                            m_currentDataRange = new DateTimeRange(FindFirstTime(), FindLatestTime());
                        }
                        else
                        {
                            // The covered range starts at the requested start even if the first
                            // segment begins later. That way, the empty lead-in is not fetched
                            // again.
                            m_currentDataRange = new DateTimeRange(associatedRequestRange.StartTime, FindLatestTime());
                        }
                    }
                }
                else
                {
                    if (associatedRequestRange.StartTime < m_currentDataRange.StartTime)
                    {
                        if (associatedRequestRange.StartTime == DateTime.MinValue)
                        {
                            m_currentDataRange.StartTime = FindFirstTime();
                        }
                        else
                        {
                            m_currentDataRange.StartTime = associatedRequestRange.StartTime;
                        }
                    }

                    if (associatedRequestRange.EndTime > m_currentDataRange.EndTime)
                    {
                        // The end moves only to the last cached segment end, not to the requested
                        // end. Any trailing part with no recording is therefore requested again
                        // next time.
                        m_currentDataRange.EndTime = FindLatestTime();
                    }
                }

                ProcessDataForArchiverSwitchList();
            }
            Logger.TraceInformation("ProcessNewData END>> Processing is done. New data range : {0}", m_currentDataRange.ToString(true));
        }

        /// <summary>
        /// This method lists the archiver switches and start times of each switch for the current playback sequences
        /// </summary>
        [UserCommand("Media player commands")]
        [DebugMethod]
        internal string ListArchiverSwitchesForPlaybackSequences()
        {
            var toReturn = new StringBuilder();
            toReturn.AppendLine("--------------------------------------------------------");
            toReturn.AppendFormat("Current archiver switch nodes for camera: {0}: \r\n", m_friendlyName);
            toReturn.AppendLine("--------------------------------------------------------");

            foreach (PlaybackSourceSwitch<TLocation> entry in m_archiversSwitchList)
            {
                toReturn.AppendLine(entry.ToString());
                toReturn.AppendLine("------");
            }
            return toReturn.ToString();
        }

        /// <summary>
        /// This method lists all the playback sequences for observed archivers. If the archiver is available, 
        /// the archiver's name will be shown. Otherwise, the archiver's URI will be shown.
        /// </summary>
        [UserCommand("Media player commands")]
        [DebugMethod]
        internal string ListAllPlaybackSequences()
        {
            var str = new StringBuilder();
            str.AppendLine("--------------------------------------------------------");
            str.AppendFormat("Playback sequence list retrieved for camera \"{0}\"\r\n", this.m_friendlyName);
            str.AppendLine("--------------------------------------------------------");

            KeyValuePair<Sequence, PlaybackSource<TLocation>>[] resultsSetCopy;
            lock (SequencesBySourceSyncLock)
            {
                // The copy is taken under the lock, so the text is built without holding it.
                resultsSetCopy = SequencesBySource.ToArray();
            }
            foreach (KeyValuePair<Sequence, PlaybackSource<TLocation>> playbackSequence in resultsSetCopy)
            {
                string archiverName;
                try
                {
                    // If the location cannot be parsed as a stream URI, the raw location is shown
                    // instead.
                    archiverName = FusionStreamUriBuilder.Create(playbackSequence.Value.Location.ToString()).Build().StreamOwner.ToString();
                }
                catch (Exception)
                {
                    archiverName = playbackSequence.Value.Location.ToString();
                }

                str.AppendFormat("Range: {0}, Archiver: {1}\r\n", playbackSequence.Key.ToString(true), archiverName);
            }
            str.AppendLine("--------------------------------------------------------");
            return str.ToString();
        }

        #endregion public methods
        #region Private methods

        /// <summary>
        /// get first time in list
        /// </summary>
        /// <returns></returns>
        private DateTime FindFirstTime()
        {
            // Returns MaxValue when the cache is empty.
            DateTime first = DateTime.MaxValue;
            foreach (var timePair in m_currentResultsSet.Keys)
            {
                if (timePair.StartTime < first)
                {
                    first = timePair.StartTime;
                }
            }
            return first;
        }

        /// <summary>
        /// get last time in list
        /// </summary>
        /// <returns></returns>
        private DateTime FindLatestTime()
        {
            // Returns MinValue when the cache is empty, which marks the range as empty.
            DateTime latest = DateTime.MinValue;
            foreach (var timePair in m_currentResultsSet.Keys)
            {
                if (timePair.EndTime > latest)
                {
                    latest = timePair.EndTime;
                }
            }
            return latest;
        }

        private static readonly DateTimeRangeComparer s_dateTimeRangeComparer = new DateTimeRangeComparer();

        /// <summary>
        /// Returns true if both times are within a few milliseconds of each other,.
        /// </summary>
        /// <param name="firstDate">The first DateTime instance to compare.</param>
        /// <param name="secondDate">The second DateTime instance to compare.</param>
        /// <returns>True if both dates are within a few milliseconds of each other. False otherwise.</returns>
        private static bool AlmostEqualOrEqual(DateTime firstDate, DateTime secondDate, int millisecondsToIgnoreOverlap)
        {
            // The bound is inclusive and ignores order. With a limit of 5000, dates exactly 5 s
            // apart still count as equal.
            return (firstDate - secondDate).AbsoluteValue().TotalMilliseconds <= millisecondsToIgnoreOverlap;
        }


        private static bool AllowSequenceMerge(Sequence seq1, Sequence seq2)
        {
            //Do not allow merge, if they are not both encrypted
            if (seq1.Encrypted != seq2.Encrypted)
            {
                return false;
            }

            //Dont merge sequences if they point to the unit endpoint but the unit is different.
            if (seq1.SequenceSourceType == SequenceSourceType.Unit &&
                seq2.SequenceSourceType == SequenceSourceType.Unit &&
                seq1.UniqueSource.UsageGuid != seq2.UniqueSource.UsageGuid)
            {
                return false;
            }

            return true;
        }

        void CheckOverlapAndAddSequence(Sequence sequence, PlaybackSource<TLocation> retrievedFrom, SortedDictionary<Sequence, PlaybackSource<TLocation>> reversedResults)
        {
            Logger.TraceInformation("Retrieved entry: {0}, From Url: {1}", sequence.ToString(true), retrievedFrom);

            foreach (var reversedResult in reversedResults)
            {
                // Matching is checked before source equality, so a near-identical range from a
                // different server is still dropped rather than kept as a duplicate; both ends
                // must lie within MillisecondsToIgnoreOverlapForDiscarding (3000 ms by default). A
                // segment from 10:00:00 to 10:05:00 is discarded against one from 10:00:02 to
                // 10:04:58.
                if (AlmostEqualOrEqual(sequence.StartTime, reversedResult.Key.StartTime, MillisecondsToIgnoreOverlapForDiscarding) &&
                    AlmostEqualOrEqual(sequence.EndTime, reversedResult.Key.EndTime, MillisecondsToIgnoreOverlapForDiscarding))
                {
                    Logger.TraceInformation("\tDiscarding entry, already contained in the current ranges.");
                    return;
                }

                // Only merge the returned sequences if they come from the 
                // same recording source.
                if (retrievedFrom.Equals(reversedResult.Value))
                {
                    //we need to remove any overlap in our requested sections and what was found on this uri
                    if (AlmostEqualOrEqual(sequence.StartTime, reversedResult.Key.EndTime, MillisecondsToIgnoreOverlap)
                        && AllowSequenceMerge(sequence, reversedResult.Key))
                    {
                        var oldRange = new DateTimeRange(reversedResult.Key);
                        // The key object is changed in place while it sits in both dictionaries.
                        // Because m_currentResultsSet and reversedResults share the same Sequence
                        // instances, both see the new end, but the sort order is not rechecked. An
                        // extension that pushes a key past its neighbours leaves the dictionaries
                        // out of order.
                        reversedResult.Key.EndTime = sequence.EndTime;
                        Logger.TraceInformation("\tModified end time of existing entry: {0}, to: {1}", oldRange.ToString(true), reversedResult.Key.ToString(true));
                        return;

                    }
                    else if (AlmostEqualOrEqual(sequence.EndTime, reversedResult.Key.StartTime, MillisecondsToIgnoreOverlap)
                             && AllowSequenceMerge(sequence, reversedResult.Key))
                    {
                        var oldRange = new DateTimeRange(reversedResult.Key);
                        reversedResult.Key.StartTime = sequence.StartTime;
                        Logger.TraceInformation("\tModified start time of existing entry: {0}, to: {1}", oldRange.ToString(true), reversedResult.Key.ToString(true));
                        return;

                    }
                }
                // reversedResults is ordered newest first, so once the new sequence sorts after
                // the current entry, no later entry can touch it and the scan stops.
                if (sequence.CompareTo(reversedResult.Key) > 0)
                {
                    Logger.TraceDebug("\tEntry is the most recent, stop parsing results set.");
                    break;
                }
            }

            // ContainsKey uses the range comparer, so a key equal under that comparer counts as
            // already present even if the object is different.
            if (!m_currentResultsSet.ContainsKey(sequence))
            {
                // We filter our sequences that are too small since there's a good chance they may appear and disappear from the list on multiple requests. 
                // There's no guarantee of this though otherwise we'd filter these sequences right away in the archiver.
                if (sequence.SpanBetweenBoundaries.TotalMilliseconds >= this.MinimumSequenceLengthInMilliseconds)
                {
                    Logger.TraceInformation("\tAdded entry to results set.");
                    // Each dictionary gets its own PlaybackSource copy, but both share the same
                    // Sequence key object.
                    m_currentResultsSet.Add(sequence, new PlaybackSource<TLocation>(retrievedFrom));
                    reversedResults.Add(sequence, new PlaybackSource<TLocation>(retrievedFrom));
                }
                else
                {
                    Logger.TraceInformation("Dropped sequence because its length is under {0} milliseconds.", MinimumSequenceLengthInMilliseconds);
                }
            }
            else
            {
                Logger.TraceInformation("sequence dropped because it overlaps with existing data.  ({0} -- {1})", retrievedFrom.ToString(), sequence);
            }
        }

        /// <summary>
        /// We look for things in our cache that may have come from an archiver we just 
        /// asked for data, and if it is not in the results set we delete it in cache.
        /// i.e. We make sure the cache remains correct when there is an archiver switch
        /// </summary>
        private void CleanUpCacheIfResultsFromUriAreMissing(Dictionary<PlaybackSource<TLocation>, List<Sequence>> results)
        {
            var expectedUrisInResults = results.Keys.ToList();

            // Built with the forward comparer so the cache keeps ascending order.
            var cleanedCache = new SortedDictionary<Sequence, PlaybackSource<TLocation>>(s_dateTimeRangeComparer);

            //We are selecting all the entries in the cache where the Uri of the cache entry is in the set of results
            SortedDictionaryHelper.SafeCopyFrom(cleanedCache, m_currentResultsSet.Where(pair => expectedUrisInResults.Contains(pair.Value)));

            if (Logger.IsDebugEnabled)
            {
                // This uses default key/value-pair equality, so the count shown here is only for
                // diagnostics.
                var itemsRemoved = m_currentResultsSet.Except(cleanedCache).ToList();
                var logEntry = new TraceEntry("{0} Missing Uris cleaned up", itemsRemoved.Count);

                logEntry.DetailedMessage = String.Join(Environment.NewLine, itemsRemoved.Select(rr => string.Format("{0} --> {1}", rr.Value.Location.ToString(), rr.Key)));
                Logger.TraceDebug(logEntry);
            }

            m_currentResultsSet = cleanedCache;
        }
        #endregion private methods

        #region Public properties

        public object SequencesBySourceSyncLock { get; private set; }

        /// <summary>
        /// This returns a copy of the list, but the switch objects themselves are shared.
        /// </summary>
        public LinkedList<PlaybackSourceSwitch<TLocation>> ArchiverSwitchInfos { get { return new LinkedList<PlaybackSourceSwitch<TLocation>>(m_archiversSwitchList); } }

        public IDateTimeRange CurrentDataRange
        {
            get { return new DateTimeRange(m_currentDataRange); }
        }

        /// <summary>
        /// This returns the live dictionary. Callers should hold SequencesBySourceSyncLock while
        /// they enumerate it.
        /// </summary>
        public SortedDictionary<Sequence, PlaybackSource<TLocation>> SequencesBySource
        {
            get { return m_currentResultsSet; }
        }
        /// <summary>
        /// This function uses the start and end time of results to build a list of 
        /// ArchiverSwitchInfo, which specifies when the archiver data source changed 
        /// bewteen two moments of time (start time and the end time stored in ArchiverSwitchInfo).
        /// In actuality, the pre-condition of starting the ArchiverSwitchInfo is found in the next result
        /// in the results set. The end time in the ArchiverSwitchInfo is actually the end time
        /// pre-condition, which is the begin time of the next result.
        /// </summary>
        private void ProcessDataForArchiverSwitchList()
        {
            // Insure the previous ArchiverSwitchInfos are removed before we start
            // creating new ones.
            m_archiversSwitchList = PlaybackSourceSwitch<TLocation>.BuildList(m_currentResultsSet);
        }

        #endregion public properties
    }

    public class SequenceRangeRequest
    {
        public IDateTimeRange Range { get; private set; }

        public bool ClearCacheOnRequestCompleted { get; set; }

        public IDateTimeRange OriginalRange { get; set; }

        #region Constructors

        public SequenceRangeRequest(IDateTimeRange range)
        {
            Range = range;
        }


        #endregion COnstructors

        #region Overrides
        public string ToString(bool details)
        {
            return Range.ToString(details);
        }
        public override string ToString()
        {
            return ToString(false);
        }
        #endregion
    }

    public class PlaybackSource<T>
    {
        public T Location { get; set; }
        public Version SourceVersion { get; set; }

        public PlaybackSource(PlaybackSource<T> copy)
        {
            this.Location = copy.Location;
            // The version is copied through its string form. A source with a null version throws
            // here.
            this.SourceVersion = new Version(copy.SourceVersion.ToString());
        }

        public PlaybackSource(T location)
        {
            this.Location = location;
            // A source created without a version gets 5.0, and equality includes the version. The
            // same location with a different version counts as a different source.
            SourceVersion = new Version(5, 0);
        }

        public PlaybackSource(T location, Version version)
        {
            this.Location = location;
            SourceVersion = version;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(PlaybackSource<T>)) return false;
            return Equals((PlaybackSource<T>)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((SourceVersion != null ? SourceVersion.GetHashCode() : 0) * 397) ^ EqualityComparer<T>.Default.GetHashCode(Location);
            }
        }

        public override string ToString()
        {
            return string.Format("{0} Version:{1}", Location, SourceVersion);
        }

        /// <summary>
        /// Two sources are equal only when both the version and the location match.
        /// </summary>
        protected bool Equals(PlaybackSource<T> other)
        {
            return Equals(SourceVersion, other.SourceVersion) && EqualityComparer<T>.Default.Equals(Location, other.Location);
        }
    }

    internal class PlaybackSourceSwitch<TLocation>
        where TLocation : class
    {
        #region Public Properties

        public DateTime AnchorTime { get; private set; }

        public DateTime NextSequenceTime { get; private set; }

        public PlaybackSource<TLocation> PlaybackSourceAfterTime { get; private set; }

        public PlaybackSource<TLocation> PlaybackSourceBeforeTime { get; private set; }

        public DateTime PreviousSequenceTime { get; private set; }

        #endregion //Public Properties

        #region Constructors

        public PlaybackSourceSwitch(PlaybackSource<TLocation> playbackSourceAfter, PlaybackSource<TLocation> playbackSourceBefore, DateTime anchor, DateTime nextSequenceTime, DateTime previousSequenceTime)
        {
            PlaybackSourceAfterTime = playbackSourceAfter;
            PlaybackSourceBeforeTime = playbackSourceBefore;
            AnchorTime = anchor;
            NextSequenceTime = nextSequenceTime;
            PreviousSequenceTime = previousSequenceTime;
        }

        #endregion //Constructors

        #region Static methods

        public static LinkedList<PlaybackSourceSwitch<TLocation>> BuildList(SortedDictionary<Sequence, PlaybackSource<TLocation>> resultsSet)
        {
            PlaybackSource<TLocation> currentSource = null;
            DateTime previousSequenceEndTime = DateTime.MinValue;

            var archiversSwitchInfoResults = new LinkedList<PlaybackSourceSwitch<TLocation>>();

            foreach (var kvp in resultsSet)
            {
                if (currentSource == null)
                {
                    currentSource = kvp.Value;
                    previousSequenceEndTime = kvp.Key.EndTime;
                }
                else
                {
                    // Consecutive segments from the same source produce no switch. Only the end
                    // time moves forward.
                    if (kvp.Value.Equals(currentSource))
                    {
                        previousSequenceEndTime = kvp.Key.EndTime;
                        continue;
                    }

                    // If the next segment starts after the previous end, the switch points at its
                    // start. If it overlaps or touches, the switch is placed 1 ms after the
                    // previous end. For example, a previous end of 10:05:00 and a next start of
                    // 10:04:58 give 10:05:00.001.
                    var nextSequenceStartTime = kvp.Key.StartTime > previousSequenceEndTime ? kvp.Key.StartTime : previousSequenceEndTime.AddMilliseconds(1);
                    var newSource = new PlaybackSource<TLocation>(kvp.Value);
                    var previousSource = new PlaybackSource<TLocation>(currentSource);

                    var info = new PlaybackSourceSwitch<TLocation>(newSource,
                                                      previousSource,
                                                      previousSequenceEndTime,
                                                      nextSequenceStartTime,
                                                      previousSequenceEndTime);
                    currentSource = kvp.Value;
                    previousSequenceEndTime = kvp.Key.EndTime;

                    archiversSwitchInfoResults.AddLast(info);
                }
            }
            return archiversSwitchInfoResults;
        }

        #endregion //Static methods

        #region Overrides

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj is PlaybackSourceSwitch<TLocation>)
            {
                var info = (PlaybackSourceSwitch<TLocation>)obj;
                // Sources are compared by reference here, so two switches built separately are
                // never equal. GetHashCode stays reference-based as well.
                if (AnchorTime == info.AnchorTime
                     && PlaybackSourceAfterTime == info.PlaybackSourceAfterTime
                     && PlaybackSourceBeforeTime == info.PlaybackSourceBeforeTime
                    && NextSequenceTime == info.NextSequenceTime
                    && PreviousSequenceTime == info.PreviousSequenceTime)
                {
                    return true;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.AppendFormat("PreviousSequenceTime: {0}\r\n", PreviousSequenceTime.ToLogTime(true));
            builder.AppendFormat("NextSequenceTime: {0}\r\n, ", NextSequenceTime.ToLogTime(true));
            // If either location cannot be parsed, both lines fall back to the raw locations.
            try
            {
                builder.AppendFormat("\r\nPlaybackSourceBeforeTime: {0}", FusionStreamUriBuilder.Create(PlaybackSourceBeforeTime.Location.ToString()).Build().StreamOwner);
                builder.AppendFormat("\r\nPlaybackSourceAfterTime: {0}, ", FusionStreamUriBuilder.Create(PlaybackSourceAfterTime.Location.ToString()).Build().StreamOwner);
            }
            catch (Exception)
            {
                builder.AppendFormat("\r\nPlaybackSourceBeforeTime: {0}", PlaybackSourceBeforeTime.Location);
                builder.AppendFormat("\r\nPlaybackSourceAfterTime: {0}, ", PlaybackSourceAfterTime.Location);
            }


            return builder.ToString();
        }
        #endregion //Overrides
    }
}
