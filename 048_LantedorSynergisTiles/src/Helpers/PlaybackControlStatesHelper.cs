/*
 * Builds and holds one shared ControlStates preset per playback situation, recording how each
 * playback button should look and whether it is enabled. The static constructor calls Initialize.
 * Initialize first calls Cleanup to null every property. Then, for each state, it creates a
 * ControlStates named after the matching ePlaybackState member and runs that state's private Setup
 * method to adjust its buttons. Setup methods change only the buttons they name, so every other
 * button keeps whatever a freshly constructed ControlStates holds. Consumers read the public
 * static properties, and after Cleanup those stay null until Initialize runs again.
 */
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using static Lantedor.Sentinel.Common.Enumerations.Images;

using System.Text;
using System.Windows;

namespace Lantedor.Synergis.Tiles.Helpers
{
    /// <summary>
    /// Because of the static constructor, every preset is filled before the first access to any
    /// member, so callers only see null properties after calling Cleanup themselves. All callers
    /// share the same instances, and the Setup methods show that their buttons can be changed in
    /// place, so a change made through one reference is seen by every reader.
    /// </summary>
    public static class PlaybackControlStatesHelper
    {
        /// <summary>
        /// Helper enumeration describing the different scenario.
        /// </summary>
        enum ePlaybackState
        {
            /// <summary>
            /// Members are used here only for their names: Initialize passes each member's
            /// ToString() to the ControlStates constructor, for example
            /// ePlaybackState.PausedReverse.ToString() gives "PausedReverse". Renaming a member
            /// therefore changes the name stored in that preset, and the numeric values are never
            /// read in this class.
            /// </summary>
            None = 0,
            Playing,
            Paused,
            PausedReverse,
            PausedNoFrameByFrame,
            PausedReverseNoFrameByFrame,
            FastForwarding,
            Rewinding,
            FastRewinding,
            RewindingSmoothNotSupported,
            PlayingInSlowMotion,
            PausedInSlowMotion,
            PlayingReverseInSlowMotion,
            PausedReverseInSlowMotion,
            Stopped,
            Invalid,
            Live,
            LiveNoPlayback,
            LiveNoCache,
            WaitingForRecordedVideo,
            BeginReached,
            EndReached,
            RewindingPauseNotSupported,
            PlayingForwardMaxSpeed,
            RewindingMaxSpeed,
            EndReachedVideoFile,
            SlowMotionMaxSpeed,
            SlowMotionRewindMaxSpeed,
        }

        /// <summary>
        /// Each property is assigned only inside this class: a new ControlStates in Initialize and
        /// null in Cleanup. Its name matches the enum member used to name the instance, so
        /// BeginReached holds a state named "BeginReached".
        /// </summary>
        public static ControlStates BeginReached { get; private set; }
        public static ControlStates EndReached { get; private set; }
        public static ControlStates FastForwarding { get; private set; }
        public static ControlStates Invalid { get; private set; }
        public static ControlStates Live { get; private set; }
        public static ControlStates LiveNoCache { get; private set; }
        public static ControlStates LiveNoPlayback { get; private set; }
        public static ControlStates Paused { get; private set; }
        public static ControlStates PausedReverse { get; private set; }
        public static ControlStates PausedNoFrameByFrame { get; private set; }
        public static ControlStates PausedReverseNoFrameByFrame { get; private set; }
        public static ControlStates PausedInSlowMotion { get; private set; }
        public static ControlStates PausedReverseInSlowMotion { get; private set; }
        public static ControlStates Playing { get; private set; }
        public static ControlStates PlayingInSlowMotion { get; private set; }
        public static ControlStates PlayingReverseInSlowMotion { get; private set; }
        public static ControlStates FastRewinding { get; private set; }
        public static ControlStates Rewinding { get; private set; }
        public static ControlStates RewindingSmoothNotSupported { get; private set; }
        public static ControlStates Stopped { get; private set; }
        public static ControlStates WaitingForRecordedVideo { get; private set; }
        public static ControlStates RewindingPauseNotSupported { get; private set; }
        public static ControlStates PlayingForwardMaxSpeed { get; private set; }
        public static ControlStates RewindingMaxSpeed { get; private set; }
        public static ControlStates EndReachedVideoFile { get; private set; }
        public static ControlStates SlowMotionMaxSpeed { get; private set; }
        public static ControlStates SlowMotionRewindMaxSpeed { get; private set; }

        /// <summary>
        /// Runs once, before the first use of the class. If any step of Initialize throws here, the
        /// runtime wraps it in a TypeInitializationException and the class stays unusable for the
        /// rest of the application domain.
        /// </summary>
        static PlaybackControlStatesHelper()
        {
            Initialize();
        }

        /// <summary>
        /// Releases all the static resources.
        /// </summary>
        public static void Cleanup()
        {
            // Only drops the references held by this class; ControlStates objects already handed
            // out stay usable by whoever holds them. After this call every property returns null,
            // so any reader running before the next Initialize must handle null.
            Live = null;
            LiveNoPlayback = null;
            LiveNoCache = null;
            Playing = null;
            Paused = null;
            PausedReverse = null;
            PausedNoFrameByFrame = null;
            PausedReverseNoFrameByFrame = null;
            FastForwarding = null;
            Rewinding = null;
            FastRewinding = null;
            RewindingSmoothNotSupported = null;
            PlayingInSlowMotion = null;
            PausedInSlowMotion = null;
            PlayingReverseInSlowMotion = null;
            PausedReverseInSlowMotion = null;
            WaitingForRecordedVideo = null;
            RewindingPauseNotSupported = null;
            Stopped = null;
            Invalid = null;
            BeginReached = null;
            EndReached = null;
            PlayingForwardMaxSpeed = null;
            RewindingMaxSpeed = null;
            EndReachedVideoFile = null;
            SlowMotionMaxSpeed = null;
            SlowMotionRewindMaxSpeed = null;
        }

        /// <summary>
        /// Initializes the whole class ControlStates member. Resets the static class.
        /// </summary>
        public static void Initialize()
        {
            //Create a new instance of everything. (in case we have to re-initialize somthing)
            Cleanup();

            // Each property is assigned before its Setup method runs because every Setup method
            // dereferences its own property. After the Cleanup call above that property is null,
            // so swapping the two lines would throw a NullReferenceException. Re-running
            // Initialize creates fresh objects, so references taken before the call keep pointing
            // at the old presets.
            Live = new ControlStates(ePlaybackState.Live.ToString());
            SetupLive();

            // The three live presets share the record and go-live visibility and differ mainly in
            // whether play, reverse, jump back and looping are enabled.
            LiveNoPlayback = new ControlStates(ePlaybackState.LiveNoPlayback.ToString());
            SetupLiveNoPlayback();

            LiveNoCache = new ControlStates(ePlaybackState.LiveNoCache.ToString());
            SetupLiveNoCache();

            // The order of creation between states does not matter: no Setup method reads or
            // writes a preset other than its own.
            Playing = new ControlStates( ePlaybackState.Playing.ToString() );
            SetupPlaying();

            Paused = new ControlStates( ePlaybackState.Paused.ToString() );
            SetupPaused();

            PausedReverse = new ControlStates( ePlaybackState.PausedReverse.ToString() );
            SetupPausedReverse();

            PausedNoFrameByFrame = new ControlStates( ePlaybackState.PausedNoFrameByFrame.ToString() );
            SetupPausedNoFrameByFrame();

            PausedReverseNoFrameByFrame = new ControlStates( ePlaybackState.PausedReverseNoFrameByFrame.ToString() );
            SetupPausedReverseNoFrameByFrame();

            FastForwarding = new ControlStates(ePlaybackState.FastForwarding.ToString());
            SetupFastForwarding();

            Rewinding = new ControlStates( ePlaybackState.Rewinding.ToString() );
            SetupRewinding();

            FastRewinding = new ControlStates( ePlaybackState.FastRewinding.ToString() );
            SetupFastRewinding();

            RewindingSmoothNotSupported = new ControlStates( ePlaybackState.RewindingSmoothNotSupported.ToString() );
            SetupRewindingSmoothNotSupported();

            PlayingInSlowMotion = new ControlStates( ePlaybackState.PlayingInSlowMotion.ToString() );
            SetupPlayingInSlowMotion();

            PausedInSlowMotion = new ControlStates( ePlaybackState.PausedInSlowMotion.ToString() );
            SetupPausedInSlowMotion();

            PlayingReverseInSlowMotion = new ControlStates( ePlaybackState.PlayingReverseInSlowMotion.ToString() );
            SetupPlayingReverseInSlowMotion();

            PausedReverseInSlowMotion = new ControlStates( ePlaybackState.PausedReverseInSlowMotion.ToString() );
            SetupPausedReverseInSlowMotion();

            WaitingForRecordedVideo = new ControlStates(ePlaybackState.WaitingForRecordedVideo.ToString());
            SetupWaitingForRecordedVideo();

            Stopped = new ControlStates( ePlaybackState.Stopped.ToString() );
            SetupStopped();

            Invalid = new ControlStates( ePlaybackState.Invalid.ToString() );
            SetupInvalid();

            BeginReached = new ControlStates( ePlaybackState.BeginReached.ToString() );
            SetupBeginReached();

            EndReached = new ControlStates( ePlaybackState.EndReached.ToString() );
            SetupEndReached();

            RewindingPauseNotSupported = new ControlStates( ePlaybackState.RewindingPauseNotSupported.ToString() );
            SetupRewindingPauseNotSupported();

            PlayingForwardMaxSpeed = new ControlStates( ePlaybackState.PlayingForwardMaxSpeed.ToString() );
            SetupPlayingForwardMaxSpeed();

            RewindingMaxSpeed = new ControlStates( ePlaybackState.RewindingMaxSpeed.ToString() );
            SetupRewindingMaxSpeed();

            EndReachedVideoFile = new ControlStates( ePlaybackState.EndReachedVideoFile.ToString() );
            SetupEndReachedVideoFile();

            SlowMotionMaxSpeed = new ControlStates( ePlaybackState.SlowMotionMaxSpeed.ToString() );
            SetupSlowMotionMaxSpeed();

            SlowMotionRewindMaxSpeed = new ControlStates( ePlaybackState.SlowMotionRewindMaxSpeed.ToString() );
            SetupSlowMotionRewindMaxSpeed();
        }

        /// <summary>
        /// Setup the state of the button for SlowMotionRewindMaxSpeed.
        /// </summary>
        private static void SetupSlowMotionRewindMaxSpeed()
        {
            // Mirror of SlowMotionMaxSpeed: reverse is disabled and fast forward enabled here, the
            // other way round there. Both pass string 1250 as a plain integer rather than an
            // eLanguageID member. Both give play the PauseMedia images, where most presets that
            // set play images use PlayMedia.
            SlowMotionRewindMaxSpeed.ButtonReverse.Enabled = false;
            SlowMotionRewindMaxSpeed.ButtonFastForward.Enabled = true;

            SlowMotionRewindMaxSpeed.ButtonPlay.Tooltip = TLanguage.GetString( 1250 );
            SlowMotionRewindMaxSpeed.ButtonPlay.SmallImage = SmallImage.PauseMedia;
            SlowMotionRewindMaxSpeed.ButtonPlay.MediumImage = MediumImage.PauseMedia;
            SlowMotionRewindMaxSpeed.ButtonPlay.Enabled = true;
        }

        /// <summary>
        /// Setup the state of the button for SlowMotionMaxSpeed.
        /// </summary>
        private static void SetupSlowMotionMaxSpeed()
        {
            // Fast forward is disabled and reverse enabled. The play button stays enabled, with
            // the same pause images and string 1250 as SlowMotionRewindMaxSpeed.
            SlowMotionMaxSpeed.ButtonReverse.Enabled = true;
            SlowMotionMaxSpeed.ButtonFastForward.Enabled = false;

            SlowMotionMaxSpeed.ButtonPlay.Tooltip = TLanguage.GetString( 1250 );
            SlowMotionMaxSpeed.ButtonPlay.SmallImage = SmallImage.PauseMedia;
            SlowMotionMaxSpeed.ButtonPlay.MediumImage = MediumImage.PauseMedia;
            SlowMotionMaxSpeed.ButtonPlay.Enabled = true;
        }

        /// <summary>
        /// Setup the state of the button for RewindingMaxSpeed.
        /// </summary>
        private static void SetupRewindingMaxSpeed()
        {
            // Same enabled pattern as SlowMotionRewindMaxSpeed (reverse off, fast forward on, play
            // on), but play gets the PlayMedia images and the ID_PLAYBACK_1249 tooltip.
            RewindingMaxSpeed.ButtonReverse.Enabled = false;
            RewindingMaxSpeed.ButtonFastForward.Enabled = true;

            RewindingMaxSpeed.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            RewindingMaxSpeed.ButtonPlay.SmallImage = SmallImage.PlayMedia;
            RewindingMaxSpeed.ButtonPlay.MediumImage = MediumImage.PlayMedia;
            RewindingMaxSpeed.ButtonPlay.Enabled = true;
        }

        /// <summary>
        /// Setup the state of the button for PlayingForwardMaxSpeed.
        /// </summary>
        private static void SetupPlayingForwardMaxSpeed()
        {
            // Opposite direction to RewindingMaxSpeed: fast forward is disabled and reverse
            // enabled, with an identical play button.
            PlayingForwardMaxSpeed.ButtonFastForward.Enabled = false;
            PlayingForwardMaxSpeed.ButtonReverse.Enabled = true;

            PlayingForwardMaxSpeed.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            PlayingForwardMaxSpeed.ButtonPlay.SmallImage = SmallImage.PlayMedia;
            PlayingForwardMaxSpeed.ButtonPlay.MediumImage = MediumImage.PlayMedia;
            PlayingForwardMaxSpeed.ButtonPlay.Enabled = true;
        }


        /// <summary>
        /// Setup the state of the button for BeginReached.
        /// </summary>
        private static void SetupBeginReached()
        {
            // Reverse is disabled while fast forward and play stay enabled. Every value set here
            // equals what SetupRewindingMaxSpeed sets, so the two presets differ only in their
            // names.
            BeginReached.ButtonFastForward.Enabled = true;
            BeginReached.ButtonReverse.Enabled = false;

            BeginReached.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            BeginReached.ButtonPlay.SmallImage = SmallImage.PlayMedia;
            BeginReached.ButtonPlay.MediumImage = MediumImage.PlayMedia;
            BeginReached.ButtonPlay.Enabled = true;
        }

        /// <summary>
        /// Setup the state of the button for EndReached.
        /// </summary>
        private static void SetupEndReached()
        {
            // Unlike BeginReached, play is disabled along with fast forward, leaving reverse as
            // the only button explicitly enabled. Play still receives the same tooltip and
            // PlayMedia images as the other presets.
            EndReached.ButtonFastForward.Enabled = false;
            EndReached.ButtonReverse.Enabled = true;

            EndReached.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            EndReached.ButtonPlay.SmallImage = SmallImage.PlayMedia;
            EndReached.ButtonPlay.MediumImage = MediumImage.PlayMedia;
            EndReached.ButtonPlay.Enabled = false;
        }

        /// <summary>
        /// Differs from EndReached in three ways: play stays enabled, play shows the Replay images
        /// with the ID_COMMON_853 tooltip, and jump forward is also disabled.
        /// </summary>
        private static void SetupEndReachedVideoFile()
        {
            EndReachedVideoFile.ButtonReverse.Enabled = true;
            EndReachedVideoFile.ButtonFastForward.Enabled = false;
            EndReachedVideoFile.ButtonJumpForward.Enabled = false;

            EndReachedVideoFile.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_COMMON_853 );
            EndReachedVideoFile.ButtonPlay.SmallImage = SmallImage.Replay;
            EndReachedVideoFile.ButtonPlay.MediumImage = MediumImage.Replay;
            EndReachedVideoFile.ButtonPlay.Enabled = true;
        }

        /// <summary>
        /// Setup the state of the button for FastForwarding.
        /// </summary>
        private static void SetupFastForwarding()
        {
            // Sets only the play button's tooltip and images, so every Enabled flag stays as a new
            // ControlStates has it. FastRewinding and RewindingPauseNotSupported set exactly the
            // same three values.
            FastForwarding.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            FastForwarding.ButtonPlay.SmallImage = SmallImage.PlayMedia;
            FastForwarding.ButtonPlay.MediumImage = MediumImage.PlayMedia;
        }

        /// <summary>
        /// Setup the state of the button for Invalid.
        /// </summary>
        private static void SetupInvalid()
        {
            // Disables every button this class ever touches except ButtonRecord, which is left as
            // constructed. Go-live is disabled here rather than collapsed as in the live presets.
            // Play still gets the usual tooltip and PlayMedia images.
            Invalid.ButtonFastForward.Enabled = false;
            Invalid.ButtonReverse.Enabled = false;
            Invalid.ButtonSlowMotion.Enabled = false;

            Invalid.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            Invalid.ButtonPlay.SmallImage = SmallImage.PlayMedia;
            Invalid.ButtonPlay.MediumImage = MediumImage.PlayMedia;
            Invalid.ButtonPlay.Enabled = false;

            Invalid.ButtonLooping.Enabled = false;
            Invalid.ButtonJumpBack.Enabled = false;
            Invalid.ButtonJumpForward.Enabled = false;
            Invalid.ButtonGoLive.Enabled = false;
        }

        /// <summary>
        /// Setup the state of the button for Live.
        /// </summary>
        private static void SetupLive()
        {
            // Makes record visible, collapses go-live, disables slow motion, fast forward and jump
            // forward, and enables looping. Play, reverse and jump back are not set here, unlike
            // in LiveNoCache and LiveNoPlayback, so they keep their constructed values.
            Live.ButtonRecord.Visibility = Visibility.Visible;
            Live.ButtonGoLive.Visibility = Visibility.Collapsed;
            Live.ButtonSlowMotion.Enabled = false;
            Live.ButtonFastForward.Enabled = false;
            Live.ButtonJumpForward.Enabled = false;
            Live.ButtonLooping.Enabled = true;
        }

        /// <summary>
        /// Setup the state of the button for LiveNoCache.
        /// </summary>
        private static void SetupLiveNoCache()
        {
            // Uses the same record and go-live visibility as Live. It explicitly enables play,
            // reverse, jump back and looping instead of relying on constructed values, and
            // disables fast forward, jump forward and slow motion.
            LiveNoCache.ButtonPlay.Enabled = true;
            LiveNoCache.ButtonRecord.Visibility = Visibility.Visible;
            LiveNoCache.ButtonGoLive.Visibility = Visibility.Collapsed;
            LiveNoCache.ButtonFastForward.Enabled = false;
            LiveNoCache.ButtonJumpForward.Enabled = false;
            LiveNoCache.ButtonReverse.Enabled = true;
            LiveNoCache.ButtonJumpBack.Enabled = true;
            LiveNoCache.ButtonLooping.Enabled = true;
            LiveNoCache.ButtonSlowMotion.Enabled = false;
        }

        /// <summary>
        /// Setup the state of the button for LiveNoPlayback.
        /// </summary>
        private static void SetupLiveNoPlayback()
        {
            // Uses the same visibility as the other live presets but disables play, reverse, jump
            // back, looping, fast forward, jump forward and slow motion. The record button's
            // Enabled flag is not set here.
            LiveNoPlayback.ButtonPlay.Enabled = false;
            LiveNoPlayback.ButtonRecord.Visibility = Visibility.Visible;
            LiveNoPlayback.ButtonGoLive.Visibility = Visibility.Collapsed;
            LiveNoPlayback.ButtonFastForward.Enabled = false;
            LiveNoPlayback.ButtonJumpForward.Enabled = false;
            LiveNoPlayback.ButtonReverse.Enabled = false;
            LiveNoPlayback.ButtonJumpBack.Enabled = false;
            LiveNoPlayback.ButtonLooping.Enabled = false;
            LiveNoPlayback.ButtonSlowMotion.Enabled = false;
        }

        /// <summary>
        /// Setup the state of the button for Paused.
        /// </summary>
        private static void SetupPaused()
        {
            // Play shows the PlayMedia images. Reverse gets the PreviousFrame small image with the
            // Playback_5310 tooltip, and fast forward gets the FastForwardMedia small image with
            // ID_PLAYBACK_3242. Only small images are assigned to those two buttons, and no
            // Enabled flag is set.
            Paused.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            Paused.ButtonPlay.SmallImage = SmallImage.PlayMedia;
            Paused.ButtonPlay.MediumImage = MediumImage.PlayMedia;

            Paused.ButtonReverse.SmallImage = SmallImage.PreviousFrame;
            Paused.ButtonReverse.Tooltip = TLanguage.GetString( (int)eLanguageID.Playback_5310 );

            Paused.ButtonFastForward.SmallImage = SmallImage.FastForwardMedia;
            Paused.ButtonFastForward.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_3242 );
        }

        /// <summary>
        /// Setup the state of the button for PausedReverse.
        /// </summary>
        private static void SetupPausedReverse()
        {
            // Identical to Paused except that play shows the ReverseMedia images instead of
            // PlayMedia.
            PausedReverse.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            PausedReverse.ButtonPlay.SmallImage = SmallImage.ReverseMedia;
            PausedReverse.ButtonPlay.MediumImage = MediumImage.ReverseMedia;

            PausedReverse.ButtonReverse.SmallImage = SmallImage.PreviousFrame;
            PausedReverse.ButtonReverse.Tooltip = TLanguage.GetString( (int)eLanguageID.Playback_5310 );

            PausedReverse.ButtonFastForward.SmallImage = SmallImage.FastForwardMedia;
            PausedReverse.ButtonFastForward.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_3242 );
        }

        /// <summary>
        /// Setup the state of the button for PausedNoFrameByFrame.
        /// </summary>
        private static void SetupPausedNoFrameByFrame()
        {
            // Sets the same appearance as Paused, then disables reverse and fast forward. Those
            // buttons keep their step images and tooltips but are not enabled.
            PausedNoFrameByFrame.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            PausedNoFrameByFrame.ButtonPlay.SmallImage = SmallImage.PlayMedia;
            PausedNoFrameByFrame.ButtonPlay.MediumImage = MediumImage.PlayMedia;

            PausedNoFrameByFrame.ButtonReverse.SmallImage = SmallImage.PreviousFrame;
            PausedNoFrameByFrame.ButtonReverse.Tooltip = TLanguage.GetString( (int)eLanguageID.Playback_5310 );
            PausedNoFrameByFrame.ButtonReverse.Enabled = false;

            PausedNoFrameByFrame.ButtonFastForward.SmallImage = SmallImage.FastForwardMedia;
            PausedNoFrameByFrame.ButtonFastForward.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_3242 );
            PausedNoFrameByFrame.ButtonFastForward.Enabled = false;
        }

        /// <summary>
        /// Setup the state of the button for PausedReverseNoFrameByFrame.
        /// </summary>
        private static void SetupPausedReverseNoFrameByFrame()
        {
            // Combines the ReverseMedia play images of PausedReverse with the disabled reverse and
            // fast forward buttons of PausedNoFrameByFrame.
            PausedReverseNoFrameByFrame.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            PausedReverseNoFrameByFrame.ButtonPlay.SmallImage = SmallImage.ReverseMedia;
            PausedReverseNoFrameByFrame.ButtonPlay.MediumImage = MediumImage.ReverseMedia;

            PausedReverseNoFrameByFrame.ButtonReverse.SmallImage = SmallImage.PreviousFrame;
            PausedReverseNoFrameByFrame.ButtonReverse.Tooltip = TLanguage.GetString( (int)eLanguageID.Playback_5310 );
            PausedReverseNoFrameByFrame.ButtonReverse.Enabled = false;

            PausedReverseNoFrameByFrame.ButtonFastForward.SmallImage = SmallImage.FastForwardMedia;
            PausedReverseNoFrameByFrame.ButtonFastForward.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_3242 );
            PausedReverseNoFrameByFrame.ButtonFastForward.Enabled = false;
        }

        /// <summary>
        /// Setup the state of the button for PausedInSlowMotion.
        /// </summary>
        private static void SetupPausedInSlowMotion()
        {
            // Same appearance as Paused plus a checked slow-motion button; the Checked flag is the
            // only value that sets it apart from Paused.
            PausedInSlowMotion.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            PausedInSlowMotion.ButtonPlay.SmallImage = SmallImage.PlayMedia;
            PausedInSlowMotion.ButtonPlay.MediumImage = MediumImage.PlayMedia;
            PausedInSlowMotion.ButtonSlowMotion.Checked = true;

            PausedInSlowMotion.ButtonReverse.SmallImage = SmallImage.PreviousFrame;
            PausedInSlowMotion.ButtonReverse.Tooltip = TLanguage.GetString( (int)eLanguageID.Playback_5310 );

            PausedInSlowMotion.ButtonFastForward.SmallImage = SmallImage.FastForwardMedia;
            PausedInSlowMotion.ButtonFastForward.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_3242 );
        }

        /// <summary>
        /// Setup the state of the button for PausedReverseInSlowMotion.
        /// </summary>
        private static void SetupPausedReverseInSlowMotion()
        {
            // Same appearance as PausedReverse plus a checked slow-motion button.
            PausedReverseInSlowMotion.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            PausedReverseInSlowMotion.ButtonPlay.SmallImage = SmallImage.ReverseMedia;
            PausedReverseInSlowMotion.ButtonPlay.MediumImage = MediumImage.ReverseMedia;
            PausedReverseInSlowMotion.ButtonSlowMotion.Checked = true;

            PausedReverseInSlowMotion.ButtonReverse.SmallImage = SmallImage.PreviousFrame;
            PausedReverseInSlowMotion.ButtonReverse.Tooltip = TLanguage.GetString( (int)eLanguageID.Playback_5310 );

            PausedReverseInSlowMotion.ButtonFastForward.SmallImage = SmallImage.FastForwardMedia;
            PausedReverseInSlowMotion.ButtonFastForward.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_3242 );
        }

        /// <summary>
        /// Setup the state of the button for Playing.
        /// </summary>
        private static void SetupPlaying()
        {

        }

        /// <summary>
        /// Setup the state of the button for PlayingInSlowMotion.
        /// </summary>
        private static void SetupPlayingInSlowMotion()
        {
            // Only marks slow motion as checked. Every other button, play included, keeps its
            // constructed state, as in Playing, whose Setup method sets nothing.
            PlayingInSlowMotion.ButtonSlowMotion.Checked = true;
        }

        /// <summary>
        /// Setup the state of the button for PlayingReverseInSlowMotion.
        /// </summary>
        private static void SetupPlayingReverseInSlowMotion()
        {
            // Sets exactly what PlayingInSlowMotion sets, so the two presets differ only in their
            // names.
            PlayingReverseInSlowMotion.ButtonSlowMotion.Checked = true;
        }

        /// <summary>
        /// Setup the state of the button for Rewinding.
        /// </summary>
        private static void SetupRewinding()
        {

        }

        /// <summary>
        /// Setup the state of the button for FastRewinding.
        /// </summary>
        private static void SetupFastRewinding()
        {
            // Same three play-button values as FastForwarding and RewindingPauseNotSupported; no
            // Enabled flag changes.
            FastRewinding.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            FastRewinding.ButtonPlay.SmallImage = SmallImage.PlayMedia;
            FastRewinding.ButtonPlay.MediumImage = MediumImage.PlayMedia;
        }

        /// <summary>
        /// Setup the state of the button for RewindingSmoothNotSupported.
        /// </summary>
        private static void SetupRewindingSmoothNotSupported()
        {
            // Same play values as FastRewinding, with slow motion also disabled.
            RewindingSmoothNotSupported.ButtonSlowMotion.Enabled = false;
            RewindingSmoothNotSupported.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            RewindingSmoothNotSupported.ButtonPlay.SmallImage = SmallImage.PlayMedia;
            RewindingSmoothNotSupported.ButtonPlay.MediumImage = MediumImage.PlayMedia;
        }

        /// <summary>
        /// Setup the state of the button for WaitingForRecordedVideo.
        /// </summary>
        private static void SetupWaitingForRecordedVideo()
        {
            // Disables fast forward, slow motion, play, looping and jump forward. Reverse and jump
            // back are left as constructed. Play still gets the usual tooltip and PlayMedia
            // images.
            WaitingForRecordedVideo.ButtonFastForward.Enabled = false;
            WaitingForRecordedVideo.ButtonSlowMotion.Enabled = false;

            WaitingForRecordedVideo.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            WaitingForRecordedVideo.ButtonPlay.SmallImage = SmallImage.PlayMedia;
            WaitingForRecordedVideo.ButtonPlay.MediumImage = MediumImage.PlayMedia;
            WaitingForRecordedVideo.ButtonPlay.Enabled = false;

            WaitingForRecordedVideo.ButtonLooping.Enabled = false;
            WaitingForRecordedVideo.ButtonJumpForward.Enabled = false;
        }

        /// <summary>
        /// Setup the state of the button for Stopped.
        /// </summary>
        private static void SetupStopped()
        {
            // Disables fast forward and reverse and sets the play appearance. Unlike Invalid, it
            // leaves play's Enabled flag, and every other button, as constructed.
            Stopped.ButtonFastForward.Enabled = false;
            Stopped.ButtonReverse.Enabled = false;

            Stopped.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            Stopped.ButtonPlay.SmallImage = SmallImage.PlayMedia;
            Stopped.ButtonPlay.MediumImage = MediumImage.PlayMedia;
        }

        /// <summary>
        /// Setup the state of the button for RewindingPauseNotSupported.
        /// </summary>
        private static void SetupRewindingPauseNotSupported()
        {
            // Holds the same values as FastRewinding and FastForwarding; only the name differs.
            RewindingPauseNotSupported.ButtonPlay.Tooltip = TLanguage.GetString( (int)eLanguageID.ID_PLAYBACK_1249 );
            RewindingPauseNotSupported.ButtonPlay.SmallImage = SmallImage.PlayMedia;
            RewindingPauseNotSupported.ButtonPlay.MediumImage = MediumImage.PlayMedia;
        }
    }
}
