// Written from its callers in 054 (the tile video viewer and the analog monitor controller follow and set the audio
// of a content; VideoContent implements it).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A content whose camera can be listened to or talked through.</summary>
    public interface IAudioContent
    {
        bool CanListen { get; set; }

        bool CanTalk { get; set; }

        bool IsListening { get; set; }

        bool IsTalking { get; set; }

        event EventHandler IsListeningChanged;

        event EventHandler IsTalkingChanged;
    }
}
