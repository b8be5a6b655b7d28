/*
 * Registers the control's WPF dependency properties, each with a default value and, where a change
 * must trigger work, a static callback. Each static callback casts the DependencyObject back to
 * TileVideoControls and forwards to an instance method, and does nothing when the cast fails.
 * DisplayTilesOverlayButtons also has a coercion callback, so its effective value can differ from
 * the value set or bound. CoerceValue must be called to re-evaluate it whenever the inputs to that
 * coercion change. Properties registered without metadata start at the default value of their
 * type.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Tiles.Helpers;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    partial class TileVideoControls
    {
        #region Identify the AutoSeek dependency property

        /// <summary>
        /// AutoSeek defaults to true, so moving the timeline seeks the video unless a binding or a
        /// caller turns this off. The change callback seeks the content to its current time when
        /// the new value is true.
        /// </summary>
        public static readonly DependencyProperty AutoSeekProperty =
            DependencyProperty.Register("AutoSeek", typeof(bool), typeof(TileVideoControls), new PropertyMetadata(true, OnPropertyAutoSeekChanged));

        private static void OnPropertyAutoSeekChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by all instances. The as cast picks out the
            // instance that changed, and any object of another type is ignored.
            var ctl = d as TileVideoControls;
            if (ctl != null)
                ctl.OnAutoSeekChanged();
        }

        #endregion

        #region Identify the CanScroll dependency property

        /// <summary>
        /// CanScroll has no change callback and defaults to false.
        /// </summary>
        public static readonly DependencyProperty CanScrollProperty =
            DependencyProperty.Register("CanScroll", typeof(bool), typeof(TileVideoControls), new PropertyMetadata(false, null));

        #endregion

        #region Identify the CurrentState dependency property

        /// <summary>
        /// With no PropertyMetadata, CurrentState starts at the default value of ControlStates
        /// until UpdateControlState assigns it.
        /// </summary>
        public static readonly DependencyProperty CurrentStateProperty =
            DependencyProperty.Register("CurrentState", typeof(ControlStates), typeof(TileVideoControls));

        #endregion

        #region Identify the IsMouseOverTile dependency property

        /// <summary>
        /// IsMouseOverTile defaults to false and has no change callback.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverTileProperty =
            DependencyProperty.Register("IsMouseOverTile", typeof(bool), typeof(TileVideoControls), new PropertyMetadata(false, null));

        #endregion

        #region Identify the IsSequenceOpened dependency property

        /// <summary>
        /// Registered without metadata, so IsSequenceOpened defaults to false.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1902:AvoidFileNameMismatchWithTypeName", Justification = "Because it's a partial class.")]
        public static readonly DependencyProperty IsSequenceOpenedProperty =
            DependencyProperty.Register("IsSequenceOpened", typeof(bool), typeof(TileVideoControls));

        #endregion

        #region Identify the IsVideoControlEnabled dependency property

        /// <summary>
        /// IsVideoControlEnabled defaults to false. OnCurrentDataChanged sets it to whether the
        /// current data is an IVideoContent.
        /// </summary>
        public static readonly DependencyProperty IsVideoControlEnabledProperty =
            DependencyProperty.Register("IsVideoControlEnabled", typeof(bool), typeof(TileVideoControls), new PropertyMetadata(false));

        #endregion

        #region Identify the DisplayAutoHideControls dependency property

        /// <summary>
        /// OnVisualParentChanged binds this property to the enclosing tile's
        /// DisplayAutoHideControls. Each change runs the fade-in or fade-out logic in
        /// OnDisplayAutoHideControlsChanged.
        /// </summary>
        public static readonly DependencyProperty DisplayAutoHideControlsProperty =
            DependencyProperty.Register("DisplayAutoHideControls", typeof(bool), typeof(TileVideoControls), new PropertyMetadata(false, OnPropertyDisplayAutoHideControlsChanged));

        private static void OnPropertyDisplayAutoHideControlsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as TileVideoControls;
            if (ctl != null)
                ctl.OnDisplayAutoHideControlsChanged();
        }

        #endregion

        #region Identify the DisplayPlaybackTimeline dependency property

        /// <summary>
        /// Defaults to AutoHide. A change only re-applies the display mode while the content is in
        /// playback mode.
        /// </summary>
        public static readonly DependencyProperty DisplayPlaybackTimelineProperty =
            DependencyProperty.Register("DisplayPlaybackTimeline", typeof(AutoHideMode), typeof(TileVideoControls), new PropertyMetadata(AutoHideMode.AutoHide, OnPropertyDisplayPlaybackTimelineChanged));

        private static void OnPropertyDisplayPlaybackTimelineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as TileVideoControls;
            if (ctl != null)
                ctl.OnDisplayPlaybackTimelineChanged();
        }

        #endregion

        #region Identify the DisplayLiveTimeline dependency property

        /// <summary>
        /// Defaults to AutoHide. This is the live counterpart of DisplayPlaybackTimeline: a change
        /// only re-applies the display mode while the content is live.
        /// </summary>
        public static readonly DependencyProperty DisplayLiveTimelineProperty =
            DependencyProperty.Register("DisplayLiveTimeline", typeof(AutoHideMode), typeof(TileVideoControls), new PropertyMetadata(AutoHideMode.AutoHide, OnPropertyDisplayLiveTimelineChanged));

        private static void OnPropertyDisplayLiveTimelineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as TileVideoControls;
            if (ctl != null)
                ctl.OnDisplayLiveTimelineChanged();
        }

        #endregion

        #region Identify the IsAbsoluteTime dependency property

        /// <summary>
        /// SetRelativePlaybackTime keeps IsAbsoluteTime as the inverse of m_isRelativeTime.
        /// </summary>
        public static readonly DependencyProperty IsAbsoluteTimeProperty =
            DependencyProperty.Register("IsAbsoluteTime", typeof(bool), typeof(TileVideoControls), new PropertyMetadata(false));

        #endregion

        #region Identify the DisplayTilesOverlayButtons dependency property

        /// <summary>
        /// Defaults to true, and Initialize binds it to the workspace visual options. The coercion
        /// callback can still force the effective value to false.
        /// </summary>
        public static readonly DependencyProperty DisplayTilesOverlayButtonsProperty =
            DependencyProperty.Register("DisplayTilesOverlayButtons", typeof(bool), typeof(TileVideoControls), new PropertyMetadata(true, OnPropertyDisplayTilesOverlayButtonsChanged, OnProperytyDisplayTilesOverlayButtonsCoerceValue));

        private static void OnPropertyDisplayTilesOverlayButtonsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as TileVideoControls;
            if (ctl != null)
                ctl.OnDisplayTilesOverlayButtonsChanged();
        }

        /// <summary>
        /// Only a boolean base value reaches the instance coercion. Any other value, or an object
        /// that is not a TileVideoControls, is returned unchanged.
        /// </summary>
        private static object OnProperytyDisplayTilesOverlayButtonsCoerceValue(DependencyObject d, object baseValue)
        {
            var ctl = d as TileVideoControls;
            if (ctl != null && baseValue is bool)
                return ctl.OnDisplayTilesOverlayButtonsCoerceValue((bool)baseValue);
            else
                return baseValue;
        }

        #endregion

        #region Identify the IsLiveSupported dependency property

        /// <summary>
        /// Defaults to true. Update recomputes it from the camera's live capability.
        /// </summary>
        public static readonly DependencyProperty IsLiveSupportedProperty =
            DependencyProperty.Register("IsLiveSupported", typeof(bool), typeof(TileVideoControls), new PropertyMetadata(true));

        #endregion

        #region Identify the ShowQuickSeek dependency property

        /// <summary>
        /// Update sets this from the QuickVideoSeek entry of the Diagnostic options.
        /// </summary>
        public static readonly DependencyProperty ShowQuickSeekProperty =
            DependencyProperty.Register("ShowQuickSeek", typeof(bool), typeof(TileVideoControls), new PropertyMetadata(false));

        #endregion

        #region Identify the ShowPresetsInTile dependency property

        /// <summary>
        /// Update sets this from the ShowPresetsInTile entry of the Diagnostic options.
        /// </summary>
        public static readonly DependencyProperty ShowPresetsInTileProperty =
            DependencyProperty.Register("ShowPresetsInTile", typeof(bool), typeof(TileVideoControls), new PropertyMetadata(false));

        #endregion
    }
}
