/*
 * Maps a workspace and a tile's video content to the ControlStates value that play and pause
 * buttons or menu items should show, choosing among the preset states in
 * PlaybackControlStatesHelper. Live content is judged by whether playback is available, whether
 * the video service has live caching on and whether the camera is native. Any other content is
 * judged by its VideoState, then by checks tried in a fixed order on its playback speed, its
 * rewind flag and which features it supports. The class also holds a playback speed constant.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Epsilon.ModuleVideo.Helpers
{
    public static class PlaybackControlHelper
    {
        /// <summary>
        /// Calculates and returns the correct control state for play/pause buttons/menu items. We could 
        /// return a simple bool for play but it was chosen that this class have the same code since the 
        /// read has to be done only once.
        /// </summary>
        /// <param name="workspace">The Workspace object.</param>
        /// <param name="videoContent">The <see cref="IVideoContent"/>.</param>
        /// <returns>Returns the PlaybackControlStates for play/pause buttons or menu items.</returns>
        public static ControlStates RetrievePlaybackState(IWorkspace workspace, IVideoContent videoContent)
        {
            // A null workspace or null content gives the Stopped state instead of throwing.
            if (workspace == null || videoContent == null)
                return PlaybackControlStatesHelper.Stopped;

            // Live mode is decided before the switch, so State is not consulted for live content.
            if (videoContent.VideoMode == VideoMode.Live)
            {
                //return the correct state for playback button, desktop or mobile
                var oVideoService = workspace.Services.Get<IVideoService>();

                // An unknown camera gives null here and counts as not native.
                var camera = workspace.Proxy.EntityManager.GetEntity<IBOCamera>(videoContent.Camera);
                var isNative = camera != null && camera.IsNative;
                // Without an IVideoService, live caching counts as off.
                var hasGlobalCache = oVideoService != null && oVideoService.LiveCachingEnabled;

                var isPlaybackAvailable = videoContent.IsPlaybackAvailable;
                // All three conditions give Live. Playback without caching or without a native
                // camera gives LiveNoCache, so playback on, caching on and a non-native camera
                // gives LiveNoCache. No playback gives LiveNoPlayback, whatever the rest.
                if (isPlaybackAvailable && hasGlobalCache && isNative)
                    return PlaybackControlStatesHelper.Live;

                if (isPlaybackAvailable)
                    return PlaybackControlStatesHelper.LiveNoCache;

                return PlaybackControlStatesHelper.LiveNoPlayback;
            }

            switch (videoContent.State)
            {
                case VideoState.Invalid:
                    return PlaybackControlStatesHelper.Invalid;
                case VideoState.PlayingForward:
                    // The first matching speed check wins, so the max-speed test is tried before
                    // the normal, slow-motion and fast-forward tests. A speed that matches none of
                    // them falls back to Playing.
                    if ((videoContent.PlaybackSpeed.IsPlayingForwardMaxSpeed()))
                        return PlaybackControlStatesHelper.PlayingForwardMaxSpeed;
                    else if (videoContent.PlaybackSpeed.IsPlayingNormally())
                        return PlaybackControlStatesHelper.Playing;
                    else if (videoContent.PlaybackSpeed.IsSlowMotionMaxSpeed())
                        return PlaybackControlStatesHelper.SlowMotionMaxSpeed;
                    else if (videoContent.PlaybackSpeed.IsForwardSlowMotion())
                        return PlaybackControlStatesHelper.PlayingInSlowMotion;
                    else if (videoContent.PlaybackSpeed.IsFastForward())
                        return PlaybackControlStatesHelper.FastForwarding;
                    return PlaybackControlStatesHelper.Playing;
                case VideoState.PlayingReverse:
                    // In reverse, the fast-forward and forward slow-motion checks are also tried,
                    // ahead of most reverse checks, so such a speed yields the forward state.
                    if (videoContent.PlaybackSpeed.IsSlowMotionReverseMaxSpeed())
                        return PlaybackControlStatesHelper.SlowMotionRewindMaxSpeed;
                    else if (videoContent.PlaybackSpeed.IsFastForward())
                        return PlaybackControlStatesHelper.FastForwarding;
                    else if (videoContent.PlaybackSpeed.IsForwardSlowMotion())
                        return PlaybackControlStatesHelper.PlayingInSlowMotion;
                    else if (videoContent.PlaybackSpeed.IsReverseSlowMotion())
                        return PlaybackControlStatesHelper.PlayingReverseInSlowMotion;
                    else if (videoContent.PlaybackSpeed.IsReverseMaxSpeed())
                        return PlaybackControlStatesHelper.RewindingMaxSpeed;
                    else if (videoContent.PlaybackSpeed.IsFastReverse())
                        return PlaybackControlStatesHelper.FastRewinding;
                    else if (videoContent.PlaybackSpeed.IsRewind())
                    {
                        // A plain rewind speed is split by whether the content supports smooth
                        // reverse.
                        if (!videoContent.IsSmoothReverseSupported)
                            return PlaybackControlStatesHelper.RewindingSmoothNotSupported;
                        return PlaybackControlStatesHelper.Rewinding;
                    }
                    return PlaybackControlStatesHelper.Playing;
                // A still frame gets the same control state as invalid content.
                case VideoState.Still:
                    return PlaybackControlStatesHelper.Invalid;
                case VideoState.Paused:
                    // Slow-motion speeds are checked before frame-by-frame support, so a paused
                    // slow-motion video reports PausedInSlowMotion even when frame stepping is
                    // unsupported.
                    if (videoContent.PlaybackSpeed.IsForwardSlowMotion())
                        return PlaybackControlStatesHelper.PausedInSlowMotion;
                    else if (videoContent.PlaybackSpeed.IsReverseSlowMotion())
                        return PlaybackControlStatesHelper.PausedReverseInSlowMotion;
                    else if (!videoContent.IsFrameByFrameSupported && videoContent.IsRewind)
                        return PlaybackControlStatesHelper.PausedReverseNoFrameByFrame;
                    else if (!videoContent.IsFrameByFrameSupported)
                        return PlaybackControlStatesHelper.PausedNoFrameByFrame;
                    else if (videoContent.IsRewind)
                        return PlaybackControlStatesHelper.PausedReverse;
                    return PlaybackControlStatesHelper.Paused;
                case VideoState.WaitingForRecordedVideo:
                    return PlaybackControlStatesHelper.WaitingForRecordedVideo;
                case VideoState.Stopped:
                    return PlaybackControlStatesHelper.Stopped;
                // Resetting is shown as Stopped, as is any state not listed.
                case VideoState.Resetting:
                    return PlaybackControlStatesHelper.Stopped;
                case VideoState.BeginReached:
                    return PlaybackControlStatesHelper.BeginReached;
                case VideoState.EndReached:
                    // Video file content gets its own end state, separate from other content.
                    if (videoContent is IVideoFileContent)
                        return PlaybackControlStatesHelper.EndReachedVideoFile;

                    return PlaybackControlStatesHelper.EndReached;
                default:
                    return PlaybackControlStatesHelper.Stopped;
            }
        }

        /// <summary>
        /// The speed a key-frame-only playback is raised to before looping: 1x, as the content's own loop command does.
        /// </summary>
        public const PlaybackHelper.ePlaybackSpeed KeyFrameSpeed = PlaybackHelper.ePlaybackSpeed.Play1X;
    }
}
