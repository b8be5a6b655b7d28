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

        private readonly System.Collections.ObjectModel.ObservableCollection<object> m_steps = new System.Collections.ObjectModel.ObservableCollection<object>();

        /// <summary>Shows the steps of the path as buttons; a button picked raises SelectionChanged from its step.</summary>
        public Breadcrumb()
        {
            var steps = new FrameworkElementFactory(typeof(ItemsControl));
            steps.SetValue(ItemsControl.ItemsSourceProperty, m_steps);
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            steps.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate(panel));
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetBinding(ContentControl.ContentProperty, new System.Windows.Data.Binding());
            steps.SetValue(ItemsControl.ItemTemplateProperty, new DataTemplate { VisualTree = button });
            Template = new ControlTemplate(typeof(Breadcrumb)) { VisualTree = steps };
            AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) =>
            {
                var step = (e.OriginalSource as FrameworkElement)?.DataContext;
                if (step != null && m_steps.Contains(step))
                    RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, step));
            }));
        }

        /// <summary>The path's steps, from the root.</summary>
        public System.Collections.Generic.IList<object> Steps
        {
            get { return m_steps; }
        }

        /// <summary>Shows the path made of these steps, from the root.</summary>
        public void GoToRange(System.Collections.Generic.IEnumerable<object> steps)
        {
            m_steps.Clear();
            foreach (var step in steps)
                m_steps.Add(step);
        }

        /// <summary>Shows the root alone (an empty path).</summary>
        public void GoToRoot()
        {
            m_steps.Clear();
        }
    }
}
