using System;

namespace Lantedor.Media.Gateway.Utility
{
  /// <summary>
  /// Describe an RTP session
  /// </summary>
  public class RtpInfo : IEquatable<RtpInfo>
  {
    #region Public members

    /// <summary>
    /// Empty <see cref="RtpInfo"/> object instance.
    /// </summary>
    public static readonly RtpInfo Empty = new RtpInfo(0,0,0);

    /// <summary>
    /// Get the SSRC for the RTP stream.
    /// </summary>
    public uint SSRC { get; }

    /// <summary>
    /// Get the RTP sequence number of the next packet to be sent.
    /// </summary>
    public uint SequenceNumber { get; }

    /// <summary>
    /// Get the RTP timestamp for the next packet to be sent.
    /// </summary>
    public uint RtpTimestamp { get; }

    /// <summary>
    /// Create an RTP session description.
    /// </summary>
    public RtpInfo(uint ssrc, uint sequenceNumber, uint rtpTimestamp)
    {
      SSRC = ssrc;
      SequenceNumber = sequenceNumber;
      RtpTimestamp = rtpTimestamp;
    }

    /// <summary>
    /// Get the string representation of this RtpSession with specified url.
    /// </summary>
    /// <param name="url">The URL of this RtpSession</param>
    public string ToString(string url)
    {
      return string.Format( "url={0};ssrc={1};seq={2};rtptime={3}", url, this.SSRC, this.SequenceNumber, this.RtpTimestamp );
    }

    public override string ToString()
    {
      // With no URL the key is kept but left empty, e.g. "url=;ssrc=5;seq=1;rtptime=90000".
      return ToString( string.Empty );
    }

    public override bool Equals(object obj)
    {
      RtpInfo info = obj as RtpInfo;
      return info != null && Equals( info );
    }

    public bool Equals(RtpInfo other)
    {
      // This null test goes through the overloaded == operator. It does not recurse because
      // object.Equals returns early when either side is null.
      if (other == null)
      {
        return false;
      }

      if (ReferenceEquals( this, other ))
      {
        return true;
      }

      // Equality is by value, so any new RtpInfo(0,0,0) equals Empty.
      return SSRC == other.SSRC && SequenceNumber == other.SequenceNumber && RtpTimestamp == other.RtpTimestamp;
    }

    public override int GetHashCode()
    {
      // The anonymous type hashes the same three fields that Equals compares, so equal instances
      // always get equal hash codes.
      return new { SSRC, SequenceNumber, RtpTimestamp }.GetHashCode();
    }

    public static bool operator ==(RtpInfo left, RtpInfo right)
    {
      // object.Equals handles null on either side before it calls Equals(object), so two nulls
      // compare equal and null never equals an instance. Equals(RtpInfo) depends on this for its
      // null test.
      return object.Equals( left, right );
    }

    public static bool operator !=(RtpInfo left, RtpInfo right)
    {
      return !object.Equals( left, right );
    }

    #endregion
  }
}
