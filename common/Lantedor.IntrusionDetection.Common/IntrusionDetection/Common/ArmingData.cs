using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Config.Enumerations;

namespace Lantedor.IntrusionDetection.Common
{
    /// <summary>
    /// One way of arming an intrusion area: its scope (master or perimeter), its timing (at once, on exit, on exit after a
    /// delay of its own) and its type (regular, bypassing open inputs, or forced).
    /// </summary>
    public sealed class ArmingData : IEquatable<ArmingData>
    {
        public enum ArmScope
        {
            Master,
            Perimeter,
            /// <summary>The whole area: master.</summary>
            Away = Master,
            // Named by 043's commands and arming control.
            MasterArm = Master,
            PerimeterArm = Perimeter,
            /// <summary>No area scope chosen yet (the arming control's starting value).</summary>
            Sensor = Perimeter + 1,
        }

        public enum ArmTiming
        {
            Immediate,
            OnExit,
            OnExitWithDelay,
            /// <summary>Armed at once (043's contents name it so).</summary>
            Instant = Immediate,
            /// <summary>No timing: never one of the ordered armings.</summary>
            None = OnExitWithDelay + 1,
        }

        public enum ArmType
        {
            Normal,
            Bypass,
            Force,
        }

        public ArmingData(ArmScope scope, ArmTiming timing, TimeSpan customDelay, ArmType type)
        {
            Scope = scope;
            Timing = timing;
            CustomDelay = customDelay;
            Type = type;
        }

        public ArmingData(ArmScope scope, ArmTiming timing) : this(scope, timing, TimeSpan.Zero, ArmType.Normal)
        {
        }

        public ArmScope Scope { get; private set; }
        public ArmTiming Timing { get; private set; }
        public ArmType Type { get; private set; }

        /// <summary>The exit delay of an OnExitWithDelay arming.</summary>
        public TimeSpan CustomDelay { get; private set; }

        public static ArmingData InstantMaster() { return new ArmingData(ArmScope.Master, ArmTiming.Immediate); }
        public static ArmingData InstantPerimeter() { return new ArmingData(ArmScope.Perimeter, ArmTiming.Immediate); }
        public static ArmingData DelayedMaster() { return new ArmingData(ArmScope.Master, ArmTiming.OnExit); }
        public static ArmingData DelayedPerimeter() { return new ArmingData(ArmScope.Perimeter, ArmTiming.OnExit); }

        /// <summary>Every arming, in the order they are offered: master before perimeter, at once before on exit, regular before bypass before forced.</summary>
        public static IEnumerable<ArmingData> OrderedArmings
        {
            get
            {
                foreach (ArmType type in new[] { ArmType.Normal, ArmType.Bypass, ArmType.Force })
                    foreach (ArmScope scope in new[] { ArmScope.Master, ArmScope.Perimeter })
                        foreach (ArmTiming timing in new[] { ArmTiming.Immediate, ArmTiming.OnExit, ArmTiming.OnExitWithDelay })
                            yield return new ArmingData(scope, timing, TimeSpan.Zero, type);
            }
        }

        /// <summary>Whether an area with these capabilities can be armed so; when not, says which capability is missing.</summary>
        public bool ValidateAgainst(IntrusionAreaCapabilities caps, out string reason)
        {
            IntrusionAreaCapabilities needed;
            if (Scope == ArmScope.Master)
                needed = Timing == ArmTiming.Immediate ? IntrusionAreaCapabilities.InstantMasterArm : IntrusionAreaCapabilities.DelayedMasterArm;
            else
                needed = Timing == ArmTiming.Immediate ? IntrusionAreaCapabilities.InstantPerimeterArm : IntrusionAreaCapabilities.DelayedPerimeterArm;
            if (Timing == ArmTiming.OnExitWithDelay)
                needed |= IntrusionAreaCapabilities.CanSpecifyDelayOnArm;
            if (Type == ArmType.Force)
                needed |= IntrusionAreaCapabilities.ForceArm;

            IntrusionAreaCapabilities missing = needed & ~caps;
            reason = missing == IntrusionAreaCapabilities.None ? null : missing.ToString();
            return reason == null;
        }

        /// <summary>Two armings are the same when scope, timing and type are (the delay aside).</summary>
        public bool Equals(ArmingData other)
        {
            return other != null && other.Scope == Scope && other.Timing == Timing && other.Type == Type;
        }

        public override bool Equals(object obj) { return Equals(obj as ArmingData); }
        public override int GetHashCode() { return ((int)Scope * 7 + (int)Timing) * 7 + (int)Type; }
        public override string ToString() { return string.Format("{0} {1} {2}", Scope, Timing, Type); }
    }
}
