/*
 * Turns ONVIF event search results into closed RecordingSequence spans per track, with
 * IsDataPresent events as start and stop markers. An instance keeps open sequences in a map keyed
 * by track token across calls to BuildRecordingEvents, so a start seen in one batch can pair with
 * a stop in a later one. Each event's XML message is deserialized into a Message before it is
 * read. Only sequences with both times set are returned, and once the search has completed,
 * still-open ones are closed at the session end time.
 */
using OnvifServicesLatest;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace ONVIFProfileG.Playback
{
    public class RecordingSequenceBuilder
    {
        /// <summary>
        /// An entry is created on the first event for a track and removed when a stop closes it, so
        /// the next event for that track opens a new sequence.
        /// </summary>
        private readonly Dictionary<string, RecordingSequence> m_recordingSequencesMap;

        /// <summary>
        /// Shared by all instances and built once in the static constructor.
        /// </summary>
        private static readonly XmlSerializer m_messageSerializer;

        static RecordingSequenceBuilder()
        {
            m_messageSerializer = new XmlSerializer(typeof(Message));
        }

        public RecordingSequenceBuilder()
        {
            m_recordingSequencesMap = new Dictionary<string, RecordingSequence>();
        }

        public List<RecordingSequence> BuildRecordingEvents(List<FindEventResult> findEventResults, SearchSession session)
        {
            List<RecordingSequence> sequences = findEventResults
                .Where(findEvent => findEvent != null)
                .Select(BuildRecordingEvent)
                .Where(recordingSequence => recordingSequence != null)
                .ToList();

            // Open entries are closed but left in the map, so a later call on the same instance
            // would add them again.
            if (session.SearchState == SearchState.Completed)
            {
                m_recordingSequencesMap.Values.ToList().ForEach(seq =>
                {
                    seq.End = session.EndTime;
                    sequences.Add(seq);
                });
            }

            // Sequences closed at the search end but lacking a start are dropped, since both
            // StartTimeIsSet and EndTimeIsSet are checked here.
            return sequences.Where(recordingSequence => recordingSequence.StartTimeIsSet && recordingSequence.EndTimeIsSet).ToList();
        }

        private RecordingSequence BuildRecordingEvent(FindEventResult findEventResult)
        {
            RecordingSequence recordingSequence;

            // Trace for track T: a true event at 10:00 sets Start and keeps T open, so null is
            // returned; a false event at 10:05 sets End, removes T and returns 10:00–10:05.
            if (m_recordingSequencesMap.ContainsKey(findEventResult.TrackToken))
            {
                recordingSequence = m_recordingSequencesMap[findEventResult.TrackToken];
            }
            else
            {
                recordingSequence = m_recordingSequencesMap[findEventResult.TrackToken] = new RecordingSequence(findEventResult.RecordingToken, findEventResult.TrackToken);
            }

            if (findEventResult.Event != null
                && findEventResult.Event.Message != null)
                {
                    var message = ParseFindEventResultXml(findEventResult);

                    var messageDataItems = message?.Data?.SimpleItem?.Where(s => s != null && !string.IsNullOrEmpty(s.Name) && s.Name.Equals("IsDataPresent", StringComparison.InvariantCultureIgnoreCase));
                    foreach (var dataItem in messageDataItems ?? new ItemListSimpleItem[] { })
                    {
                        bool isDataPresent;
                        // bool.TryParse accepts "true" or "false" in any case; other values count
                        // as present only when they are exactly "1".
                        if (!bool.TryParse(dataItem.Value, out isDataPresent))
                            isDataPresent = dataItem.Value == "1";
                        if (isDataPresent)
                        {
                            // Repeated start events keep the first start seen.
                            if (!recordingSequence.StartTimeIsSet)
                                recordingSequence.Start = findEventResult.Time.ToUniversalTime();
                        }
                        else
                        {
                            // A stop for a sequence that has no start still removes it, and the
                            // check below then returns null, so that span is lost.
                            recordingSequence.End = findEventResult.Time.ToUniversalTime();
                            m_recordingSequencesMap.Remove(findEventResult.TrackToken);
                        }
                    }
                }

            // Open sequences stay in the map but are not returned until a stop or the end of the
            // search closes them.
            if (!recordingSequence.StartTimeIsSet || !recordingSequence.EndTimeIsSet)
                return null;

            return recordingSequence;
        }

        public Message ParseFindEventResultXml(FindEventResult findEventResult)
        {
            Message message = null;
            using (MemoryStream stream = new MemoryStream())
            {
                // Any failure, a null Any element among them, is swallowed and yields null, which
                // the caller's null-conditional chain treats as no data items.
                try
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(stream))
                    {
                        findEventResult.Event.Message.Any.WriteTo(xmlWriter);
                    }
                    stream.Position = 0;
                    message = (Message)m_messageSerializer.Deserialize(stream);
                }
                catch (Exception)
                {
                }
            }
            return message;
        }
    }
}
