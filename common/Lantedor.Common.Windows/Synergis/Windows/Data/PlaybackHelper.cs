// Written from its callers in 054 (the tile's playback commands, the jog wheel, the speed converters).
// The speeds table behind the values (which speed each stands for) is not in the checkout: only the speeds whose
// names state them are known: pause, normal, half, 0.1x, 1x back, 2x back, 32x, and the numbered names of the jog
// wheel (__0_12x is 0.12x, __3_00x 3x; __1_4x ... __1_48x, its slow-motion steps, are a quarter ... a 48th). The
// others (HighSlowMotion, SlowMotion, SlowMotion*Forward, ReverseSmooth1-3, PlayNormalFrame, PlayNormalFrameReverse,
// TrickPlay, REALTIME_MINUS_ONE, Invalid, Unknown) are refused by ConvertEnumValueToSpeed rather than given a value
// of our own. The tile's whole-number speed branch hands a speed to SetPlaybackSpeed, which reads it back as a name, and
// its live branch compares names as speeds: Backward2X, Forward1X and Forward32X are numbered by the speed they stand
// for; the other names are numbered after them, each its own number.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Windows.Data
{
    public static class PlaybackHelper
    {
        /// <summary>The playback speeds, by the names the callers use.</summary>
        public enum ePlaybackSpeed
        {
            Backward2X = -2,
            Forward1X = 1,
            Forward1x,
            Forward32X = 32,
            Forward_Normal,
            HALF,
            HighSlowMotion,
            Invalid,
            NORMAL,
            Normal,
            Pause,
            Play1X,
            PlayM1X,
            PlayNormalFrame,
            PlayNormalFrameReverse,
            Play_0_1X,
            Play_0_5X,
            REALTIME_MINUS_ONE,
            ReverseSmooth1,
            ReverseSmooth2,
            ReverseSmooth3,
            Rewind_Normal,
            SlowMotion,
            SlowMotion1XForward,
            SlowMotion2XForward,
            SlowMotion4XForward,
            SlowMotionNormalForward,
            TrickPlay,
            Unknown,
            __0_12x,
            __0_16x,
            __0_20x,
            __0_24x,
            __0_36x,
            __0_50x,
            __0_75x,
            __12_00x,
            __16_00x,
            __1_00x,
            __1_12x,
            __1_16x,
            __1_24x,
            __1_32x,
            __1_48x,
            __1_4x,
            __1_50x,
            __1_6x,
            __1_8x,
            __1x,
            __24_00x,
            __32_00x,
            __3_00x,
            __4_00x,
            __6_00x,
            __8_00x,
        }

        /// <summary>The speeds the names state, in the order the names are listed.</summary>
        private static readonly Dictionary<ePlaybackSpeed, double> KnownSpeeds = new Dictionary<ePlaybackSpeed, double>
        {
            { ePlaybackSpeed.Pause, 0 },
            { ePlaybackSpeed.NORMAL, 1 },
            { ePlaybackSpeed.Normal, 1 },
            { ePlaybackSpeed.Forward_Normal, 1 },
            { ePlaybackSpeed.Forward1X, 1 },
            { ePlaybackSpeed.Forward1x, 1 },
            { ePlaybackSpeed.Play1X, 1 },
            { ePlaybackSpeed.HALF, 0.5 },
            { ePlaybackSpeed.Play_0_5X, 0.5 },
            { ePlaybackSpeed.Play_0_1X, 0.1 },
            { ePlaybackSpeed.PlayM1X, -1 },
            { ePlaybackSpeed.Rewind_Normal, -1 },
            { ePlaybackSpeed.Backward2X, -2 },
            { ePlaybackSpeed.Forward32X, 32 },
            { ePlaybackSpeed.__0_12x, 0.12 },
            { ePlaybackSpeed.__0_16x, 0.16 },
            { ePlaybackSpeed.__0_20x, 0.20 },
            { ePlaybackSpeed.__0_24x, 0.24 },
            { ePlaybackSpeed.__0_36x, 0.36 },
            { ePlaybackSpeed.__0_50x, 0.50 },
            { ePlaybackSpeed.__0_75x, 0.75 },
            { ePlaybackSpeed.__1_00x, 1 },
            { ePlaybackSpeed.__1x, 1 },
            { ePlaybackSpeed.__1_50x, 1.50 },
            { ePlaybackSpeed.__3_00x, 3 },
            { ePlaybackSpeed.__4_00x, 4 },
            { ePlaybackSpeed.__6_00x, 6 },
            { ePlaybackSpeed.__8_00x, 8 },
            { ePlaybackSpeed.__12_00x, 12 },
            { ePlaybackSpeed.__16_00x, 16 },
            { ePlaybackSpeed.__24_00x, 24 },
            { ePlaybackSpeed.__32_00x, 32 },
            { ePlaybackSpeed.__1_4x, 1.0 / 4 },
            { ePlaybackSpeed.__1_6x, 1.0 / 6 },
            { ePlaybackSpeed.__1_8x, 1.0 / 8 },
            { ePlaybackSpeed.__1_12x, 1.0 / 12 },
            { ePlaybackSpeed.__1_16x, 1.0 / 16 },
            { ePlaybackSpeed.__1_24x, 1.0 / 24 },
            { ePlaybackSpeed.__1_32x, 1.0 / 32 },
            { ePlaybackSpeed.__1_48x, 1.0 / 48 },
        };

        /// <summary>The speed (times real time, negative backwards) a speed name stands for.</summary>
        /// <exception cref="ArgumentOutOfRangeException">The name's speed is not known (see the top of this file).</exception>
        public static double ConvertEnumValueToSpeed(ePlaybackSpeed value)
        {
            if (KnownSpeeds.TryGetValue(value, out double speed))
                return speed;
            throw new ArgumentOutOfRangeException(nameof(value), value, "The speed this name stands for is not known.");
        }

        /// <summary>The first name standing for the speed, or Unknown.</summary>
        public static ePlaybackSpeed ConvertSpeedToEnumValue(double speed)
        {
            foreach (var pair in KnownSpeeds)
            {
                if (pair.Value == speed)
                    return pair.Key;
            }
            return ePlaybackSpeed.Unknown;
        }

        /// <summary>True for a speed a name stands for.</summary>
        public static bool IsSupportedSpeed(double speed)
        {
            return ConvertSpeedToEnumValue(speed) != ePlaybackSpeed.Unknown;
        }

        /// <summary>Slower than real time, either way (not paused).</summary>
        public static bool IsSlowMotion(this double speed)
        {
            return speed != 0 && Math.Abs(speed) < 1;
        }

        public static bool IsRewind(this double speed)
        {
            return speed < 0;
        }

        /// <summary>Faster than real time, forwards.</summary>
        public static bool IsFastForward(this double speed)
        {
            return speed > 1;
        }

        public static bool IsForward(this double speed)
        {
            return speed > 0;
        }

        /// <summary>Faster than real time, backwards.</summary>
        public static bool IsFastReverse(this double speed)
        {
            return speed < -1;
        }

        public static bool IsForwardSlowMotion(this double speed)
        {
            return speed > 0 && speed < 1;
        }

        public static bool IsReverseSlowMotion(this double speed)
        {
            return speed < 0 && speed > -1;
        }

        /// <summary>Real time, forwards.</summary>
        public static bool IsPlayingNormally(this double speed)
        {
            return speed == 1;
        }

        // The extremes and steps below are taken among the speeds this helper knows (KnownSpeeds): the callers need only
        // their order. With the product's table they would be taken among its speeds.

        /// <summary>The next faster known forward speed than the one given (the fastest known when none is faster).</summary>
        public static ePlaybackSpeed GetNextForwardSpeed(double speed)
        {
            return NextKnownSpeed(speed, s => s > 0, (a, b) => a < b);
        }

        /// <summary>The next faster known backward speed than the one given (the fastest known backward when none is faster).</summary>
        public static ePlaybackSpeed GetNextReverseSpeed(double speed)
        {
            return NextKnownSpeed(speed, s => s < 0, (a, b) => a > b);
        }

        /// <summary>
        /// True at a speed where the player shows key frames only. The media engine stand-in plays every frame at every
        /// speed, so none is key-frame-only; the product's threshold is not in the checkout.
        /// </summary>
        public static bool IsKeyFrameOnly(this double speed)
        {
            return false;
        }

        /// <summary>Playing forwards at the fastest known speed.</summary>
        public static bool IsPlayingForwardMaxSpeed(this double speed)
        {
            return speed > 0 && speed == ExtremeKnownSpeed(s => s > 0, Math.Max);
        }

        /// <summary>Backwards at the fastest known backward speed.</summary>
        public static bool IsReverseMaxSpeed(this double speed)
        {
            return speed < 0 && speed == ExtremeKnownSpeed(s => s < 0, Math.Min);
        }

        /// <summary>Forwards at the slowest known slow motion.</summary>
        public static bool IsSlowMotionMaxSpeed(this double speed)
        {
            return speed.IsForwardSlowMotion() && speed == ExtremeKnownSpeed(s => s.IsForwardSlowMotion(), Math.Min);
        }

        /// <summary>Backwards at the slowest known slow motion (no backward slow motion is known: never).</summary>
        public static bool IsSlowMotionReverseMaxSpeed(this double speed)
        {
            return speed.IsReverseSlowMotion() && speed == ExtremeKnownSpeed(s => s.IsReverseSlowMotion(), Math.Max);
        }

        private static double ExtremeKnownSpeed(Func<double, bool> filter, Func<double, double, double> pick)
        {
            double? extreme = null;
            foreach (double known in KnownSpeeds.Values)
            {
                if (filter(known))
                    extreme = extreme.HasValue ? pick(extreme.Value, known) : known;
            }
            return extreme ?? double.NaN;
        }

        /// <summary>The known speed of the direction closest past the one given, or the farthest one when none is past it.</summary>
        private static ePlaybackSpeed NextKnownSpeed(double speed, Func<double, bool> direction, Func<double, double, bool> isSlower)
        {
            double? next = null;
            double? farthest = null;
            foreach (double known in KnownSpeeds.Values)
            {
                if (!direction(known))
                    continue;
                if (isSlower(speed, known) && (!next.HasValue || isSlower(known, next.Value)))
                    next = known;
                if (!farthest.HasValue || isSlower(farthest.Value, known))
                    farthest = known;
            }
            double? result = next ?? farthest;
            return result.HasValue ? ConvertSpeedToEnumValue(result.Value) : ePlaybackSpeed.Unknown;
        }
    }
}
