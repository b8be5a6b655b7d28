/*
 * Identifies a playback track by its video source, recording and track tokens, and pairs that key
 * with an optional RTSP stream URI. Both classes are immutable, so attaching a URI means building
 * a new Track from the old one's key. TrackKey has a single string form: ToString builds it with
 * escaping, and the string constructor parses it back. Equality and the hash code are defined on
 * that string, so a TrackKey can key a dictionary.
 */
using System;
using System.Text.RegularExpressions;

namespace ONVIFProfileG.Playback
{
    public class Track
    {
        #region TrackKey

        public class TrackKey
        {
            /// <summary>
            /// The pattern is anchored with \A and \z, and each group needs at least one character.
            /// A key with an empty token therefore formats fine but fails to parse.
            /// </summary>
            static readonly System.Text.RegularExpressions.Regex Regex =
                new System.Text.RegularExpressions.Regex(
                    @"\Avideosrc=(?<videosrc>.+);recording=(?<recording>.+);track=(?<track>.+)\z"
                );

            readonly string m_videoSourceToken;
            readonly string m_recordingToken;
            readonly string m_trackToken;

            public TrackKey(string videoSourceToken, string recordingToken, string trackToken)
            {
                m_videoSourceToken = videoSourceToken;
                m_recordingToken = recordingToken;
                m_trackToken = trackToken;
            }

            public TrackKey(string strRepresentation)
            {
                Match match = Regex.Match(strRepresentation);
                if (!match.Success)
                {
                    throw new ArgumentException("Invalid track key string.");
                }
                m_videoSourceToken = Unescape(match.Groups["videosrc"].Value);
                m_recordingToken = Unescape(match.Groups["recording"].Value);
                m_trackToken = Unescape(match.Groups["track"].Value);
            }

            public string VideoSourceToken
            {
                get { return m_videoSourceToken; }
            }

            public string RecordingToken
            {
                get { return m_recordingToken; }
            }

            public string TrackToken
            {
                get { return m_trackToken; }
            }

            public override string ToString()
            {
                // Backslash, '=' and ';' inside tokens are escaped so that separators within a
                // token are marked. For example, tokens vs1, rec;1 and t=2 give
                // videosrc=vs1;recording=rec\;1;track=t\=2. A null token throws here, because
                // Escape calls Replace on it.
                return string.Format("videosrc={0};recording={1};track={2}",
                    Escape(VideoSourceToken),
                    Escape(RecordingToken),
                    Escape(TrackToken));
            }

            public override bool Equals(object obj)
            {
                TrackKey other = obj as TrackKey;
                // Two keys are equal when all three tokens match by ordinal comparison, since this
                // compares the escaped string forms.
                return (other != null && ToString() == other.ToString());
            }

            public override int GetHashCode()
            {
                return ToString().GetHashCode();
            }

            static string Escape(string input)
            {
                return input.Replace(@"\", @"\\").Replace(@"=", @"\=").Replace(@";", @"\;");
            }

            static string Unescape(string input)
            {
                return input.Replace(@"\\", @"\").Replace(@"\=", @"=").Replace(@"\;", @";");
            }
        }

        #endregion

        readonly TrackKey m_key;
        readonly Uri m_rtspStreamUri;

        public Track(TrackKey key, Uri rtspStreamUri = null)
        {
            m_key = key;
            m_rtspStreamUri = rtspStreamUri;
        }

        public Track(Track previous, Uri rtspStreamUri) : this(previous.Key, rtspStreamUri)
        {
        }

        public TrackKey Key
        {
            get { return m_key; }
        }

        public string TrackToken
        {
            get { return Key.TrackToken; }
        }

        public Uri RtspStreamUri
        {
            get { return m_rtspStreamUri; }
        }
    }
}
