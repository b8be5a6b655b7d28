// Written from its caller (Camera): a set of animation tracks launched and stopped together.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;

namespace Lantedor.Platform.Maps.MapEngine
{
    /// <summary>
    /// Tracks are added with the list's own methods before Launch; only the storyboard of the last
    /// Launch is kept, so Stop can end it.
    /// </summary>
    public class Animation : List<AnimationTrack>
    {
        private Storyboard m_storyboard;

        /// <summary>Runs every track once over the duration.</summary>
        public void Launch(int durationMs)
        {
            // Stopping first means a second Launch replaces the running animations instead of
            // running alongside them.
            Stop();
            m_storyboard = new Storyboard();
            foreach (AnimationTrack track in this)
            {
                // Tracks without an element are skipped.
                if (track.Element == null)
                {
                    continue;
                }
                DoubleAnimation animation = track.CreateAnimation(durationMs);
                // Only Property tracks with a dependency property animate directly; every other
                // track joins the storyboard by its path.
                if (track.Type == AnimationType.Property && track.Property != null)
                {
                    track.Element.BeginAnimation(track.Property, animation);
                }
                else
                {
                    Storyboard.SetTarget(animation, track.Element);
                    Storyboard.SetTargetProperty(animation, new PropertyPath(track.PropertyPath));
                    m_storyboard.Children.Add(animation);
                }
            }
            m_storyboard.Begin();
        }

        /// <summary>Stops the tracks; the elements keep their values before the animation.</summary>
        public void Stop()
        {
            foreach (AnimationTrack track in this)
            {
                if (track.Element != null && track.Property != null)
                {
                    // A null animation removes the property's animation, returning the element to
                    // its base value.
                    track.Element.BeginAnimation(track.Property, null);
                }
            }
            // The storyboard is null before the first Launch.
            m_storyboard?.Stop();
            m_storyboard = null;
        }
    }
}
