#region Using Directives

using System.Runtime.Serialization;

#endregion

namespace Lantedor.Media.Gateway.Utility
{
    /// <summary>
    /// Indicates the intended usage of a stream.
    /// </summary>
    /// <remarks><para>This enumeration can be used by an agent to recognized the intended usage of one or more Stream class instances
    /// and affect the way the media source is configured.</para>
    /// <para>Do not change the order of the values in the enumeration as they are used to store configurations.</para></remarks>
    [DataContract]
    public enum RequestedStreamUsage
    {
        /// <summary>
        /// The default usage of a stream is to display live media.
        /// </summary>
        [EnumMember]
        Live,

        /// <summary>
        /// This instance is used to play recorded media.
        /// </summary>
        [EnumMember]
        Archiving,

        /// <summary>
        /// This instance is used to play media is used remotely.
        /// </summary>
        [EnumMember]
        Remote,

        /// <summary>
        /// This instance is used to play media with low resolution and low latency.
        /// </summary>
        [EnumMember]
        LowRes,

        /// <summary>
        /// This instance is used to play media with high resolution and high latency.
        /// </summary>
        [EnumMember]
        HighRes,

        /// <summary>
        /// This instance will be used when the user wants to export media
        /// </summary>
        [EnumMember]
        Playback = 100,
        /// <summary>
        /// The value is fixed explicitly, like Playback = 100, because stored configurations keep
        /// the numeric value. Renumbering it or the earlier members would change what saved
        /// settings mean. DataContract serialization uses the member name, so renaming it also
        /// breaks peers that exchange this enum. The values 100 and 101 are set apart from the 0 to
        /// 4 stream usages.
        /// </summary>
        [EnumMember]
        File = 101,
    }
}
