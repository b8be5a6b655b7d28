using System;

namespace Lantedor.Net.Streaming.Rtsp.Header
{
    /// <summary>
    /// User-Agent of a platform application: "Name/Version (application guid; application type guid)".
    /// Valid when both guids are there; any other agent keeps only its text.
    /// </summary>
    public class RtspHeaderUserAgent : RtspHeaderField
    {
        public const string HeaderName = "User-Agent";

        public RtspHeaderUserAgent(string value)
            : base(HeaderName, value)
        {
            var text = Value.Trim();
            int open = text.IndexOf('(');
            ApplicationName = (open < 0 ? text : text.Substring(0, open)).Trim();
            if (open < 0 || !text.EndsWith(")", StringComparison.Ordinal))
                return;
            var ids = text.Substring(open + 1, text.Length - open - 2).Split(';');
            Guid id;
            if (ids.Length == 2 && Guid.TryParse(ids[0].Trim(), out id))
            {
                ApplicationGuid = id;
                if (Guid.TryParse(ids[1].Trim(), out id))
                {
                    ApplicationType = id;
                    IsValid = true;
                }
            }
        }

        public string ApplicationName { get; private set; }
        public Guid ApplicationGuid { get; private set; }
        public Guid ApplicationType { get; private set; }
        public bool IsValid { get; private set; }
    }
}
