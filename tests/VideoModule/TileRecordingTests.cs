using System;
using System.Linq;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Incident;
using Lantedor.Synergis.Windows.Data.IncidentPlugins;
using Xunit;

namespace Tests.VideoModule
{
    // The sequential playback of a tile recording (054's SequentialPlaybackContent and its widget) reads the
    // recording's sequences by one-based position and drops the sequence of a camera that no longer exists.
    public class TileRecordingTests
    {
        private static readonly DateTime Start = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);

        private static string Recording(params Guid[] cameras)
        {
            var xml = new XmlTileRecording();
            for (int i = 0; i < cameras.Length; i++)
                xml.Sequences.Add(new XmlTileRecording.XmlSequence { Source = cameras[i], StartTime = Start.AddMinutes(i), EndTime = Start.AddMinutes(i + 1) });
            return xml.Serialize();
        }

        [Fact]
        public void Sequences_are_played_by_one_based_position_and_a_removed_one_leaves_the_attached_data()
        {
            Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid();
            var recording = new TileRecording(Recording(a, b, c));

            Assert.Equal(3, recording.Edit.Count);
            Assert.Null(recording.Edit.GetSequenceFromPosition(0));
            Assert.Equal(a, recording.Edit.GetSequenceFromPosition(1).Source);
            Assert.Equal(c, recording.Edit.GetSequenceFromPosition(3).Source);
            Assert.Equal(Start.AddMinutes(2), recording.Edit.GetSequenceFromPosition(3).StartTime);
            Assert.Null(recording.Edit.GetSequenceFromPosition(4));

            // The camera of the second sequence is gone: it is removed while the sequences are enumerated.
            foreach (var playback in recording.Edit.Enumerate())
            {
                if (playback.Source == b)
                    recording.Edit.Remove(playback);
            }

            var reread = new TileRecording(recording.AttachedData);
            Assert.Equal(new[] { a, c }, reread.Edit.Enumerate().Select(p => p.Source).ToArray());
            Assert.Equal(Start.AddMinutes(3), reread.Edit.GetSequenceFromPosition(2).EndTime);
        }

        [Fact]
        public void Data_that_is_no_recording_gives_no_sequence()
        {
            Assert.Equal(0, new TileRecording("not a recording").Edit.Count);
            Assert.Equal(0, new TileRecording(null).Edit.Count);
        }
    }
}
