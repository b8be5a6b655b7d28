// Written from its callers in 054 (the tile's controls expander): the transitions an element plays when it shows
// (entrance) and when it hides (exit), set on the element as attached properties for its template to play.
using System.Windows;

namespace Lantedor.Windows.Controls
{
    public static class Transition
    {
        public static readonly DependencyProperty EntranceProperty = DependencyProperty.RegisterAttached(
            "Entrance", typeof(EntranceTransitionType), typeof(Transition), new PropertyMetadata(EntranceTransitionType.None));

        public static readonly DependencyProperty ExitProperty = DependencyProperty.RegisterAttached(
            "Exit", typeof(ExitTransitionType), typeof(Transition), new PropertyMetadata(ExitTransitionType.None));

        public static EntranceTransitionType GetEntrance(DependencyObject element) => (EntranceTransitionType)element.GetValue(EntranceProperty);

        public static void SetEntrance(DependencyObject element, EntranceTransitionType value) => element.SetValue(EntranceProperty, value);

        public static ExitTransitionType GetExit(DependencyObject element) => (ExitTransitionType)element.GetValue(ExitProperty);

        public static void SetExit(DependencyObject element, ExitTransitionType value) => element.SetValue(ExitProperty, value);
    }
}
