// The generated piece of VideoContent that the checkout lost: its dependency properties, written from their uses
// (the interfaces it implements and the OnProperty...Changed callbacks of VideoContent.cs). Only the properties
// the declarations name so far are here; the others follow from the member errors of the method bodies.
using System.Windows;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Synergis.Tiles.Contents
{
    public partial class VideoContent
    {
        public static readonly DependencyProperty RenderingDimensionProperty =
            DependencyProperty.Register(nameof(RenderingDimension), typeof(Size), typeof(VideoContent), new PropertyMetadata(Size.Empty));

        public static readonly DependencyProperty SynchronizeVideoProperty =
            DependencyProperty.Register(nameof(SynchronizeVideo), typeof(bool), typeof(VideoContent), new PropertyMetadata(false, OnPropertySynchronizeVideoChanged));

        public static readonly DependencyProperty IsPartOfALiveSequenceProperty =
            DependencyProperty.Register(nameof(IsPartOfALiveSequence), typeof(bool), typeof(VideoContent), new PropertyMetadata(false));

        public static readonly DependencyProperty IsPartOfASequentialPlaybackProperty =
            DependencyProperty.Register(nameof(IsPartOfASequentialPlayback), typeof(bool), typeof(VideoContent), new PropertyMetadata(false));

        /// <summary>The size the video is rendered at in the tile.</summary>
        public Size RenderingDimension
        {
            get { return (Size)GetValue(RenderingDimensionProperty); }
            set { SetValue(RenderingDimensionProperty, value); }
        }

        /// <summary>True when the tile's playback follows the other synchronized tiles.</summary>
        public bool SynchronizeVideo
        {
            get { return (bool)GetValue(SynchronizeVideoProperty); }
            set { SetValue(SynchronizeVideoProperty, value); }
        }

        /// <summary>True when the content is a camera of a live sequence.</summary>
        public bool IsPartOfALiveSequence
        {
            get { return (bool)GetValue(IsPartOfALiveSequenceProperty); }
            set { SetValue(IsPartOfALiveSequenceProperty, value); }
        }

        /// <summary>True when the content is a camera of a sequential playback.</summary>
        public bool IsPartOfASequentialPlayback
        {
            get { return (bool)GetValue(IsPartOfASequentialPlaybackProperty); }
            set { SetValue(IsPartOfASequentialPlaybackProperty, value); }
        }

        /// <summary>True when the system's licence allows playing recorded video back (the playback licence check).</summary>
        public virtual bool IsPlaybackAvailable => FeatureAvailabilityManager.Instance.IsAvailable(FeatureAvailabilityGuids.HasLicenseAllowVideoPlayback);

        /// <summary>True when the content can be sent to a remote workspace; a camera can.</summary>
        public virtual bool IsRemotable => true;

        /// <summary>True when the content's video can be exported: recorded video, so only where playback is.</summary>
        public virtual bool CanExportVideo => IsPlaybackAvailable;
    }
}
