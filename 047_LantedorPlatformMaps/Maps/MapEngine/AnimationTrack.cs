// Written from its caller (Camera): one animated value of an element, from a value to another, eased,
// by its dependency property or by a property path through a storyboard.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Lantedor.Platform.Maps.MapEngine
{
    public class AnimationTrack
    {
        public AnimationTrack(UIElement element, DependencyProperty property, double? from, double to, IEasingFunction easing)
        {
            Element = element;
            Property = property;
            From = from;
            To = to;
            Easing = easing;
            Type = AnimationType.Property;
        }

        public AnimationTrack(UIElement element, AnimationType type, string propertyPath, double from, double to, IEasingFunction easing)
        {
            Element = element;
            Type = type;
            PropertyPath = propertyPath;
            From = from;
            To = to;
            Easing = easing;
        }

        public UIElement Element { get; }

        public AnimationType Type { get; }

        public DependencyProperty Property { get; }

        public string PropertyPath { get; }

        public double? From { get; }

        public double To { get; }

        public IEasingFunction Easing { get; }

        internal DoubleAnimation CreateAnimation(int durationMs)
        {
            return new DoubleAnimation { From = From, To = To, EasingFunction = Easing, Duration = new Duration(TimeSpan.FromMilliseconds(durationMs)) };
        }
    }
}
