/*
 * Caches tracks by key and can be used from several threads. Build adds a URI-less Track for each
 * sequence key not yet present. TryGetTrackWithRtspStreamUri is a CCR iterator that fetches the
 * stream URI from the search manager the first time a cached track lacks one, stores the updated
 * copy and passes it to the delegate. For a key absent from the cache it yields nothing, and the
 * delegate is not called.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnitDriverBase;
using System;
using Microsoft.Ccr.Core;

namespace ONVIFProfileG.Playback
{
    public class TrackCache
    {
        readonly ConcurrentDictionary<Track.TrackKey, Track> m_tracks = new ConcurrentDictionary<Track.TrackKey, Track>();

        public void Build(string videoSourceToken, IEnumerable<RecordingSequence> recordingSequences)
        {
            foreach (RecordingSequence rec in recordingSequences)
            {
                var key = new Track.TrackKey(videoSourceToken, rec.RecordingToken, rec.TrackToken);
                if (!m_tracks.ContainsKey(key))
                {
                    var track = new Track(key);
                    // If another thread added the key after the check, TryAdd returns false and
                    // the existing track stays.
                    m_tracks.TryAdd(track.Key, track);
                }
            }
        }

        public bool TryGet(Track.TrackKey trackKey, out Track outTrack)
        {
            return m_tracks.TryGetValue(trackKey, out outTrack);
        }

        public IEnumerator<ITask> TryGetTrackWithRtspStreamUri(
            SearchManager searchManager,
            ResponseMsg response,
            Track.TrackKey trackKey,
            Action<Track> receiveUpdatedTrackDelegate)
        {
            Track currTrack;
            if (TryGet(trackKey, out currTrack))
            {
                if (currTrack.RtspStreamUri == null)
                {
                    string streamUri = null;

                    Track track = currTrack;
                    yield return new SafeIterativeTask(() => searchManager.GetRecordingStreamUri(track.Key.RecordingToken, response, (string uri) => { streamUri = uri; }));

                    Track updatedTrack = new Track(currTrack, new Uri(streamUri));
                    // This replaces the entry only if it still holds currTrack. If another caller
                    // stored a URI first, that entry stays, but this caller still receives its own
                    // copy.
                    m_tracks.TryUpdate(updatedTrack.Key, updatedTrack, currTrack);
                    currTrack = updatedTrack;
                }
                receiveUpdatedTrackDelegate(currTrack);
            }
        }
    }
}
