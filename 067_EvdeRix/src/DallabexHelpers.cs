/*
 * Static helpers that turn ONVIF media profiles into per-camera data. They group profiles by video
 * source token, derive a unit Guid from the text after '_' in that token, and read a last-update
 * value embedded in the first profile's video source extension to decide whether a camera is
 * online.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OnvifServicesLatest;
using UnitDriverBase;
using UnitDriverCommon;

namespace EvdeRix
{
    internal class DallabexHelpers
    {
        /// <summary>
        /// Inclusive upper bound for the Lastupdate value; IsCameraOnline treats anything larger,
        /// including the uint.MaxValue fallback, as offline.
        /// </summary>
        public const uint PING_LAST_UPDATE_THRESHOLD = 30000;

        /// <summary>
        /// Returns Guid.Empty when the token yields no second part, so several malformed tokens all
        /// map to the same empty Guid.
        /// </summary>
        public static Guid GenerateGuidFromToken(string token, uint driverDisambiguator)
        {
            var mac = GetMacAddressFromToken(token);

            if (string.IsNullOrEmpty(mac))
            {
                return Guid.Empty;
            }

            var guid = CommonGuidHelpers.GenerateGuidFromMacAddr(driverDisambiguator, mac);

            return guid;
        }

        private static string GetMacAddressFromToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            // Empty pieces are dropped, so exactly two non-empty parts are required: "cam_A1"
            // gives "A1", while "_A1" (one part) and "a_b_c" (three parts) give null.
            var tokenData = token.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);

            if (tokenData.Length != 2)
            {
                return null;
            }

            return tokenData[1];
        }

        /// <summary>
        /// Profiles without a video source configuration are skipped; the rest keep their input
        /// order inside each source token's list.
        /// </summary>
        public static Dictionary<string, List<Profile>> UpdateProfileDict(Profile[] profiles)
        {
            var profileDict = new Dictionary<string, List<Profile>>();

            foreach (var profile in profiles)
            {
                if (profile.VideoSourceConfiguration == null)
                {
                    continue;
                }

                if (!profileDict.ContainsKey(profile.VideoSourceConfiguration.SourceToken))
                {
                    profileDict.Add(profile.VideoSourceConfiguration.SourceToken, new List<Profile>());
                }

                profileDict[profile.VideoSourceConfiguration.SourceToken].Add(profile);
            }

            return profileDict;
        }

        public static string GenerateServiceUriString(ConnectParams connectParams)
        {
            return $"http://{connectParams.IPv4}:{connectParams.ControlPort}";
        }

        public static uint GetLastUpdateFromProfile(IEnumerable<Profile> profiles)
        {
            var lastUpdate = uint.MaxValue;

            if (profiles == null)
            {
                return lastUpdate;
            }

            var firstProfile = profiles.FirstOrDefault();

            if (firstProfile?.VideoSourceConfiguration.Extension?.Extension == null)
            {
                return lastUpdate;
            }

            // When several Lastupdate elements parse, the last one wins. For example, a value of
            // 12000 reads as online, while a missing or unparsable element leaves uint.MaxValue
            // and so reads as offline.
            foreach (var xmlElement in firstProfile.VideoSourceConfiguration.Extension.Extension.Any)
            {
                if (xmlElement.LocalName.Equals("Lastupdate") && uint.TryParse(xmlElement.InnerText, out var updateToken))
                {
                    lastUpdate = updateToken;
                }
            }

            return lastUpdate;
        }

        public static bool IsCameraOnline(IEnumerable<Profile> profiles)
        {
            return GetLastUpdateFromProfile(profiles) <= PING_LAST_UPDATE_THRESHOLD;
        }
    }
}
