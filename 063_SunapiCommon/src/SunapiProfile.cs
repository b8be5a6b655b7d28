/*
 * SunapiProfile holds the settings of one video stream profile, covering codec, bitrate mode,
 * frame rate, group-of-video length, resolution and multicast target. Update overwrites fields
 * from a parameter container and reports whether any profile key was present. The copy constructor
 * and the equality operators handle every one of the thirteen properties. Equals defers to
 * operator ==, and the hash uses Number alone.
 */
using System;
using Cameras.Common.Parameters;
using UnitDriverCommon;

namespace SunapiCommon
{
    public class SunapiProfile
    {
        /// <summary>
        /// These are the only two values Update assigns to BitrateControl. The CBR or VBR bitrate
        /// key that Update reads decides which one is set.
        /// </summary>
        private const string CBR = "CBR";
        private const string VBR = "VBR";

        public bool AudioInputEnable { get; set; }

        public int Bitrate { get; set; }

        public string BitrateControl { get; set; }

        public CodecType Codec { get; set; }

        public int Compression { get; set; }

        public int FrameRate { get; set; }

        public int GovLength { get; set; }

        public string MulticastAddress { get; set; }

        public bool MulticastEnabled { get; set; }

        public int MulticastPort { get; set; }

        public string Name { get; set; }

        public int Number { get; set; }

        public string Resolution { get; set; }

        public SunapiProfile()
        {
            // A new profile starts in constant-bitrate mode. The other properties keep their type
            // defaults: zero, false, or null strings.
            BitrateControl = CBR;
        }

        /// <summary>
        /// This is a field-by-field copy. Passing a null other throws NullReferenceException on the
        /// first read.
        /// </summary>
        public SunapiProfile(SunapiProfile other)
        {
            AudioInputEnable = other.AudioInputEnable;
            Bitrate = other.Bitrate;
            BitrateControl = other.BitrateControl;
            Codec = other.Codec;
            Compression = other.Compression;
            FrameRate = other.FrameRate;
            GovLength = other.GovLength;
            MulticastAddress = other.MulticastAddress;
            MulticastEnabled = other.MulticastEnabled;
            MulticastPort = other.MulticastPort;
            Name = other.Name;
            Number = other.Number;
            Resolution = other.Resolution;
        }

        public override bool Equals(object other)
        {
            SunapiProfile p = other as SunapiProfile;
            if (p == null)
            {
                return false;
            }
            // Defers to operator ==, so equal profiles match on every property and not just
            // Number.
            return this == p;
        }
        
        public override int GetHashCode()
        {
            // Hashing on Number alone stays consistent with equality, because equal profiles
            // always share Number. Profiles that differ only in other fields collide.
            return Number;
        }
        
        public static bool operator==(SunapiProfile p1, SunapiProfile p2)
        {
            if (ReferenceEquals(p1, p2))
            {
                return true;
            }
            // The casts to object force reference comparison with null, which keeps the check from
            // calling this operator again.
            if ((object) p1 == null || (object) p2 == null)
            {
                return false;
            }
            // String properties are compared by value. Two null strings count as equal.
            return p1.AudioInputEnable == p2.AudioInputEnable &&
                p1.Bitrate == p2.Bitrate && p1.BitrateControl == p2.BitrateControl &&
                p1.Codec == p2.Codec && p1.Compression == p2.Compression &&
                p1.FrameRate == p2.FrameRate && p1.GovLength == p2.GovLength &&
                p1.MulticastAddress == p2.MulticastAddress &&
                p1.MulticastEnabled == p2.MulticastEnabled && p1.MulticastPort == p2.MulticastPort &&
                p1.Name == p2.Name && p1.Number == p2.Number && p1.Resolution == p2.Resolution;
        }
        
        public static bool operator!=(SunapiProfile p1, SunapiProfile p2)
        {
            return !(p1 == p2);
        }

        /// <summary>
        /// False when none of the profile's parameters was given.
        /// </summary>
        public bool Update(ParamValuePairContainer parameters)
        {
            ParamValuePair pvp;
            bool specified = false;
            // If both the CBR and VBR bitrate keys are given, the VBR block runs second, so its
            // bitrate and mode win.
            if (parameters.TryGetValue(ParameterType.VideoCodecProfileCbrBitrate, out pvp))
            {
                specified = true;
                int bitrate = 0;
                // A value that fails to parse leaves the previous setting unchanged. The key still
                // counts as specified.
                if (pvp.TryGetIntValue(ref bitrate))
                {
                    Bitrate = bitrate;
                    BitrateControl = CBR;
                }
            }
            if (parameters.TryGetValue(ParameterType.VideoCodecProfileVbrBitrate, out pvp))
            {
                specified = true;
                int bitrate = 0;
                if (pvp.TryGetIntValue(ref bitrate))
                {
                    Bitrate = bitrate;
                    BitrateControl = VBR;
                }
            }
            if (parameters.TryGetValue(ParameterType.VideoCodecProfilePFrameRate, out pvp))
            {
                specified = true;
                int frameRate = 0;
                if (pvp.TryGetIntValue(ref frameRate))
                {
                    FrameRate = frameRate;
                }
            }
            if (parameters.TryGetValue(ParameterType.VideoCodecProfileGovLength, out pvp))
            {
                specified = true;
                int govLength = 0;
                if (pvp.TryGetIntValue(ref govLength))
                {
                    GovLength = govLength;
                }
            }
            if (parameters.TryGetValue(ParameterType.VideoCodecProfileCastAddress, out pvp))
            {
                specified = true;
                // The address is stored as the raw string with no parsing or checks.
                MulticastAddress = pvp.Value;
            }
            if (parameters.TryGetValue(ParameterType.VideoCodecProfileCastPort, out pvp))
            {
                specified = true;
                int port = 0;
                if (pvp.TryGetIntValue(ref port))
                {
                    MulticastPort = port;
                }
                // With audio enabled, the port is lowered by 2 and clamped to 0..65535. For
                // example, 5000 becomes 4998 and 1 becomes 0. This runs even when the parse
                // failed, so it adjusts the existing port.
                if (AudioInputEnable)
                {
                    MulticastPort = Math.Max(0, Math.Min(65535, MulticastPort - 2));
                }
            }
            if (parameters.TryGetValue(ParameterType.VideoCodecProfileResolution, out pvp))
            {
                specified = true;
                Resolution = pvp.Value;
            }
            // Returns true when any profile key was present, even if none of its values parsed.
            return specified;
        }
    }
}
