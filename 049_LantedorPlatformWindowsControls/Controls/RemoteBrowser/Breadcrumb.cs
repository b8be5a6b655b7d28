// Written from its callers in 054 (the vault's folder path): the path of the folder browsed, one part a step.
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    public class Breadcrumb : Control
    {
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(SelectionChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Breadcrumb));

        /// <summary>Raised when the user picked a step of the path.</summary>
        public event RoutedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }
    }
}
