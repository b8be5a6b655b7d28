/*
 * Parses the path and query of an RTSP request into a camera GUID, a stream usage and optional
 * file, redirect and start-time values. The constructor first turns short forms into absolute rtsp
 * URIs, then Evaluate splits the path and reads the query; every parsing failure surfaces as
 * UriFormatException.
 */
using System;
using System.Collections.Specialized;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Media.Gateway.Utility
{
    /// <summary>
    /// Internal class to aid in distinguishing the different types of URI that can be posted to the RTSP server.
    /// </summary>
    public class RtspServerUri : Uri
    {
        public Guid Camera { get; private set; }
        public RequestedStreamUsage StreamUsage { get; private set; }
        public string File { get; private set; }

        /// <summary>
        /// Used to indicate that the current request is a redirected / presentation.   This will bypass the normal validation mechanism.
        /// </summary>
        public bool Redirected { get; private set; }

        /// <summary>
        /// Used to indicate that the start time that should be used for the request should come from the user, and should be treated as DateTimeKind.Local
        /// </summary>
        public DateTime RangeOverride { get; private set; }

        /// <summary>
        /// Uses the remote keyword to facilitate the handling of remote streams.
        /// </summary>
        public enum StreamType { Live=0x00, Playback=0x01, Remote=0x02, LowRes=0x03, HighRes=0x04, File=0x05 }

        public const string RedirectedKeyword = "redirected";
        public const string RangeOverwrideKeyword = "range";
        public const string FileKeyword = "file";

        public RtspServerUri(RtspUrl rtspUrl): this(rtspUrl.ToString())
        {

        }

        public RtspServerUri(string streamUri): base(ReformatUri(streamUri), UriKind.Absolute)
        {
            // MinValue marks the absence of an override; StreamRequest.HasRangeOverride tests for
            // it.
            RangeOverride = DateTime.MinValue;
            Evaluate();
        }

        private static string ReformatUri(string streamUri)
        {
            // already formatted string
            if (streamUri.StartsWith("rtsp://"))
            {
                return streamUri;
            }

            if (streamUri.StartsWith("/"))
            {
                return "rtsp://" + streamUri;
            }

            return "rtsp:///" + streamUri;
        }


        private void Evaluate()
        {
            var segments = AbsolutePath.Split('/');

            // Example: the path "/G/U" splits into "", "G" and "U", three segments; any extra or
            // missing segment is rejected.
            if (segments.Length != 3)
            {
                throw new UriFormatException(string.Format("Malformed Uri [{0}].\r\nRequires 3 segments.", OriginalString));
            }


            try
            {
                Camera = Guid.Parse(segments[1]);
                // Matches the enum name case-insensitively.
                StreamUsage = Enum<RequestedStreamUsage>.Parse(segments[2], ignoreCase: true);

                if (!string.IsNullOrEmpty(Query))
                {
                    NameValueCollection queries = System.Web.HttpUtility.ParseQueryString(Query);

                    foreach (var key in queries)
                    {
                        var parameter = key.ToString().ToLower(); // Queries keys are ToStringed for some reason
                        var value = queries.Get(key.ToString());

                        // Lowercased keys make matching case-insensitive; unknown keys are
                        // ignored.
                        switch (parameter)
                        {
                            case FileKeyword:

                                File = value;
                                File = File.Replace("%5C", @"\"); // The ':' is encoded as %3A in the request creaed by MediaPlayer adapter.  We don't need to decode it, since GcgLib will abort if it's still encoded.
                                File = File.Replace("/*", "");
                                break;

                            case RedirectedKeyword:
                                // Only "true" or "false", in any case, is accepted; anything else
                                // throws and is rethrown as UriFormatException.
                                Redirected = Boolean.Parse(value);
                                break;

                            case RangeOverwrideKeyword:
                                value = value.Replace("\"", ""); // Internet Explorer seems to add quotes to our DateTime parameter.
                                // The parsed value is taken as local time whatever zone it names,
                                // then converted to UTC; in a UTC+2 zone, 10:00 becomes 08:00.
                                RangeOverride = new DateTime(DateTime.Parse(value).Ticks, DateTimeKind.Local);
                                RangeOverride = RangeOverride.ToUniversalTime();
                                break;

                        }
                    }

                }


            }
            catch (Exception e)
            {
                // Every inner failure, such as a bad GUID, an unknown usage or a bad query value,
                // is rethrown with the same message and the original as inner exception.
                throw new UriFormatException(string.Format("Malformed Uri [{0}].\r\nRequires 3 segments.", OriginalString), e);
            }
        }



    }
}
