using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Lantedor.Platform.Windows.Controls.ScrollViewers
{
    /// <summary>
    /// Derivative of a scroll viewer that animates the scrolling.
    /// </summary>
    public class SmoothScrollViewer : ScrollViewer
    {
        #region Private Static Members

        /// <summary>
        /// Scroll animation time
        /// </summary>
        private const int ms_scrollAnimationTime = 1000;

        /// <summary>
        /// The DependencyProperty relative to the vertical offset.
        /// </summary>
        private static DependencyProperty InternalVerticalOffsetProperty =
        DependencyProperty.Register("InternalVerticalOffset", typeof(double), typeof(SmoothScrollViewer),
        new PropertyMetadata(OnPropertyInternalVerticalOffsetChanged));

        #endregion

        #region Private Members

        /// <summary>
        /// The Storyboard that animate the scrolling.
        /// </summary>
        private Storyboard m_storyboard;

        /// <summary>
        /// Animation on offset.
        /// </summary>
        private DoubleAnimation m_animation;

        /// <summary>
        /// The position to reach at the end of the animation.
        /// </summary>
        private double m_destinationPos = 0;

        #endregion

        #region Public Properties

        #region InternalVerticalOffset

        /// <summary>
        /// Gets/sets the vertical offset.
        /// </summary>
        private double InternalVerticalOffset
        {
            get
            {
                return (double)GetValue(InternalVerticalOffsetProperty);
            }

            set
            {
                SetValue(InternalVerticalOffsetProperty, value);
            }
        }

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public SmoothScrollViewer()
        {
            // FindResource throws when the key cannot be resolved, so the null check only covers a
            // resource that resolves to null.
            ControlTemplate template = (ControlTemplate)FindResource("PianoGlassScrollViewer");

            if (template != null)
            {
                Template = template;
            }

            //Storyboard Creation
            m_animation = new DoubleAnimation();
            // With ease in and out, scrolling starts and ends slowly over the full 1000 ms.
            QuarticEase ease = new QuarticEase();
            ease.EasingMode = EasingMode.EaseInOut;
            m_animation.EasingFunction = ease;
            m_animation.Duration = new Duration(TimeSpan.FromMilliseconds(ms_scrollAnimationTime));
            // With Stop, the animated value is released when the animation ends, so
            // OnAnimationCompleted writes the destination as the local value to keep it there.
            m_animation.FillBehavior = FillBehavior.Stop;

            Storyboard.SetTarget(m_animation, this);
            // The animation drives this private property, whose change callback scrolls the
            // viewer, because VerticalOffset is read-only.
            Storyboard.SetTargetProperty(m_animation, new PropertyPath(InternalVerticalOffsetProperty));

            m_storyboard = new Storyboard();
            m_storyboard.Children.Add(m_animation);
            m_storyboard.Completed += new EventHandler(OnAnimationCompleted);
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// Force the update of the Internal Vertical Offset to the current location.
        /// </summary>
        public void UpdateInternalVerticalOffset()
        {
            // Call this after the user scrolls directly so the property agrees with the real
            // offset; otherwise a later local set to an equal value raises no change and does not
            // scroll.
            InternalVerticalOffset = VerticalOffset;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Triggered when the internal vertical offset changed.
        /// </summary>
        /// <param name="d">See inherited documentation.</param>
        /// <param name="e">See inherited documentation.</param>
        private static void OnPropertyInternalVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SmoothScrollViewer control = d as SmoothScrollViewer;

            if (control != null)
            {
                control.OnInternalVerticalOffsetChanged((double)e.NewValue);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Triggered when the internal vertical offset changed.
        /// </summary>
        /// <param name="newValue"></param>
        private void OnInternalVerticalOffsetChanged(double newValue)
        {
            //This triggers the call to the scrollable control with the updated value.
            ScrollToVerticalOffset(newValue);
        }

        #endregion

        /// <summary>
        /// Animate the deplacement to a specific position.
        /// </summary>
        /// <param name="offset">The vertical offset to scroll to.</param>
        public void ScrollToPosition(double offset)
        {
            // Save the destination position so we can use it when the animation complete.
            m_destinationPos = offset;

            //Stop the preceding animation.
            m_storyboard.Stop();

            //Get the current offset to update the animation starting point.
            m_animation.From = VerticalOffset;

            // Animating from the live VerticalOffset lets an interrupted scroll carry on from
            // where it stopped, without a jump.
            m_animation.To = m_destinationPos;

            //Run the new storyboard
            m_storyboard.Begin();
        }

        /// <summary>
        /// Triggered when the animation is completed, allowing the user
        /// </summary>
        /// <param name="sender">See inherited documentation.</param>
        /// <param name="e">See inherited documentation.</param>
        private void OnAnimationCompleted(object sender, EventArgs e)
        {
            // Without this the offset would revert once the Stop fill behavior drops the animated
            // value.
            InternalVerticalOffset = m_destinationPos;

            // Send the OnAnimationCompleted event to outside listener.
            if (AnimationCompleted != null)
            {
                // The sender is this viewer and the event arguments are always null.
                AnimationCompleted(this, null);
            }
        }

        /// <summary>
        /// Event whether the animation is completed, allowing the user
        /// the possibility to execute action based on this.
        /// </summary>
        public event EventHandler AnimationCompleted;
    }
}
