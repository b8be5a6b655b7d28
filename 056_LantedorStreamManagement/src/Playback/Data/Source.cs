using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// A structure defining a totally unique video source
    /// </summary>
    [DataContract]
    public class Source : ArchiverPersistenceData<Source>, IEquatable<Source>, IComparable<Source>
    {
        /// <summary>
        /// Groups all streams from the same encoder
        /// </summary>
        [DataMember]
        public Guid EncoderGuid { get; set; }

        /// <summary>
        /// Archiving, Live, Redirect ...
        /// </summary>
        [DataMember]
        public Guid UsageGuid { get; set; }

        /// <summary>
        /// Group all sources from same origin 
        /// </summary>
        [DataMember]
        public Guid OriginGuid { get; set; }

        /// <summary>
        /// Formats, MPEG, MJPG, ...
        /// </summary>
        [DataMember]
        public Guid MediaTypeGuid { get; set; }

        /// <summary>
        /// Indicates whether it is an Encoder, Archiver or Media Router
        /// </summary>
        [DataMember]
        public OriginType OriginType { get; set; }

        #region Read-Only Properties

        /// <summary>
        /// Tells whether this instance is a golden null instance
        /// </summary>
        public bool IsNull
        {
            get
            {
                // True only when all five GUIDs are empty; OriginType is not checked.
                return (SourceGuid == Guid.Empty && EncoderGuid == Guid.Empty && UsageGuid == Guid.Empty &&
                        OriginGuid == Guid.Empty && MediaTypeGuid == Guid.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            return string.Format("Coll:{0} Enc:{1} Usage:{2} Origin:{3} MediaType:{4} OriginType:{5}",
                                  SourceGuid, EncoderGuid, StreamingType.FriendlyName(UsageGuid), OriginGuid,
                                  StreamingType.FriendlyName(MediaTypeGuid), OriginType);
        }

        /// <summary>
        /// Converts the UniqueSource into a trimmed legacy UniqueSource
        /// </summary>
        /// <returns>A legacy UniqueSource</returns>
        public UniqueSource ToUniqueSource()
        {
            // Copies the same six values in the order shown; this order must match the
            // UniqueSource constructor's parameters.
            return new UniqueSource(SourceGuid, EncoderGuid, UsageGuid, OriginGuid, MediaTypeGuid, OriginType);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // OriginType is left out of the hash and of Equals, so two sources that differ only in
            // OriginType are equal.
            var hash = 17;
            hash = unchecked((hash * 29) + SourceGuid.GetHashCode());
            hash = unchecked((hash * 29) + EncoderGuid.GetHashCode());
            hash = unchecked((hash * 29) + UsageGuid.GetHashCode());
            hash = unchecked((hash * 29) + OriginGuid.GetHashCode());
            hash = unchecked((hash * 29) + MediaTypeGuid.GetHashCode());
            return hash;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            return Equals(obj as Source);
        }

        public bool Equals(Source other)
        {
            return other != null
                && other.EncoderGuid == EncoderGuid
                && other.SourceGuid == SourceGuid
                && other.UsageGuid == UsageGuid
                && other.OriginGuid == OriginGuid
                && other.MediaTypeGuid == MediaTypeGuid;
        }

        public int CompareTo(Source other)
        {
            // A null other sorts before this instance.
            if (other is null)
            {
                return 1;
            }
            // The order comes from hash codes, so it is arbitrary but stable for the same GUIDs.
            // Unequal sources can compare as 0 when their hashes collide.
            return GetHashCode().CompareTo(other.GetHashCode());
        }
    }
}
