/*
 * Holds plain API data objects: a session count paired with its limit, camera pan, tilt and zoom
 * (PTZ) commands that each report an IPtzCommand type, and a playback command. Each PTZ class
 * works out its Type from its own fields, so a caller sets the values and then reads Type. When a
 * motion value is missing, a move command becomes a stop. PlaybackCommand's text form is for
 * logging and shows seek details only when a seek time is set.
 */
using Lantedor.Media.Streaming;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Utils;
using Newtonsoft.Json;
using System;
using Lantedor.VideoSurveillance.Common.Definitions;

namespace Lantedor.Media.Gateway.Controllers.Api
{
    /// <summary>
    /// Information on concurrently available channels 
    /// </summary>
    internal class UsageInfo
    {
        /// <summary>
        /// The total count of current sessions that are using the channel
        /// </summary>
        public int SessionCount { get; set; }

        /// <summary>
        /// The maximum number of sessions allowed to concurrently use the camera.
        /// </summary>
        public int SoftLimit { get; set; }

        /// <summary>
        /// Leaves both counts at zero, so ToString gives "0/0".
        /// </summary>
        public UsageInfo()
        {
        }

        public UsageInfo(int sessionCount, int softLimit)
        {
            SessionCount = sessionCount;
            SoftLimit = softLimit;
        }

        public override string ToString()
        {
            // Shown as count over limit, e.g. 3 sessions with a soft limit of 5 gives "3/5".
            return $"{SessionCount}/{SoftLimit}";
        }
    }

    public class PanTilt : IPtzCommand
    {
        public PtzCommandType Type
        {
            get
            {
                // If either axis is null the command is a stop. For example, Pan 0.5 with Tilt
                // null gives StopPanTilt, not a move on one axis.
                return Pan == null || Tilt == null ? PtzCommandType.StopPanTilt : PtzCommandType.PanTilt;
            }
        }

        public double? Pan { get; set; }

        public double? Tilt { get; set; }
    }

    public class PtzZoom : IPtzCommand
    {
        public PtzCommandType Type
        {
            get
            {
                // Only a null Zoom means stop. Any value, zero included, gives a Zoom command.
                return Zoom == null ? PtzCommandType.StopZoom : PtzCommandType.Zoom;
            }
        }

        public double? Zoom { get; set; }
    }
    
    public class GoToPosition : IPtzCommand
    {
        public PtzCommandType Type
        {
            get
            {
                // IsAbsolute alone decides the command type; Pan, Tilt and Zoom have no effect on
                // it.
                return IsAbsolute ? PtzCommandType.AbsolutePosition : PtzCommandType.RelativePosition;
            }
        }

        public bool IsAbsolute { get; set; }

        public double Pan { get; set; }

        public double Tilt { get; set; }

        public double Zoom { get; set; }
    }

    public class GoToPreset : IPtzCommand
    {
        public PtzCommandType Type
        {
            get
            {
                return PtzCommandType.GoToPreset;
            }
        }

        public int Preset { get; set; }
    }

    public class GoHome : IPtzCommand
    {
        public PtzCommandType Type
        {
            get
            {
                return PtzCommandType.GoHome;
            }
        }

    }

    public class RunPattern : IPtzCommand
    {
        public PtzCommandType Type
        {
            get
            {
                return PtzCommandType.RunPattern;
            }
        }

        public int Pattern { get; set; }

    }

    public class PlaybackCommand
    {
        public PlaybackCommandType CommandType { get; set; }
        public DateTime? SeekTime { get; set; }
        public double? Speed { get; set; }
        public int Generation { get; set; }
        
        public override string ToString()
        {
            if (SeekTime != null)
            {
                if (Speed != null)
                {
                    // Speed is shown only together with a seek. A Speed with no SeekTime falls
                    // through to the bare command type.
                    return $"{CommandType}(seek) at {SeekTime.ToLogTime(true)} {new PlaySpeed(Speed.Value)} - GEN#{Generation}";
                }
                return $"{CommandType}(seek) at {SeekTime.ToLogTime(true)} - GEN#{Generation}";
            }

            // Without a seek time the text is just the command type, so Speed and Generation are
            // left out.
            return CommandType.ToString();
        }
    }
}
