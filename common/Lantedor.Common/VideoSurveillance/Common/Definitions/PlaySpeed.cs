using System;
using System.Globalization;

namespace Lantedor.VideoSurveillance.Common.Definitions
{
    /// <summary>
    /// The speed of a playback: a multiple of real time, negative backwards. Live is its own value
    /// (real time, but following the camera rather than the archive).
    /// </summary>
    public sealed class PlaySpeed : IEquatable<PlaySpeed>
    {
        public static readonly PlaySpeed Normal = new PlaySpeed(1);
        public static readonly PlaySpeed ReverseDefault = new PlaySpeed(-1);
        public static readonly PlaySpeed Live = new PlaySpeed(1, true);

        private readonly bool m_isLive;

        public PlaySpeed(double speed) : this(speed, false)
        {
        }

        private PlaySpeed(double speed, bool isLive)
        {
            if (speed == 0 || double.IsNaN(speed) || double.IsInfinity(speed))
                throw new ArgumentOutOfRangeException(nameof(speed), speed, "A play speed is a finite, non-zero multiple of real time.");
            RealSpeedValue = speed;
            m_isLive = isLive;
        }

        /// <summary>The multiple of real time at which frames are played.</summary>
        public double RealSpeedValue { get; }

        public bool IsForward => RealSpeedValue > 0;

        public bool IsReverse => RealSpeedValue < 0;

        /// <summary>The speed asked for; the stand-in engine plays at the speed asked, so it is the real speed.</summary>
        public double NominalSpeedValue => RealSpeedValue;

        /// <summary>Slower than real time, either way.</summary>
        public bool IsSlowMotion => Math.Abs(RealSpeedValue) < 1;

        /// <summary>True when only key frames are shown; the stand-in engine plays every frame at every speed (see PlaybackHelper.IsKeyFrameOnly).</summary>
        public bool IsKeyFrameOnly => false;

        public bool Equals(PlaySpeed other) => !ReferenceEquals(other, null) && other.RealSpeedValue == RealSpeedValue && other.m_isLive == m_isLive;

        public override bool Equals(object obj) => Equals(obj as PlaySpeed);

        public override int GetHashCode() => RealSpeedValue.GetHashCode() ^ (m_isLive ? 1 : 0);

        public static bool operator ==(PlaySpeed left, PlaySpeed right) => ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

        public static bool operator !=(PlaySpeed left, PlaySpeed right) => !(left == right);

        public override string ToString() => m_isLive ? "Live" : "x" + RealSpeedValue.ToString(CultureInfo.InvariantCulture);
    }
}
