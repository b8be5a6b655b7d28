/*
 * A content control holding an OK and a Cancel button side by side on the right: the Command
 * property is forwarded to OK, and Cancel closes the window that holds the control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>The OK and Cancel buttons of a form dialog: OK runs the command given, Cancel closes the window.</summary>
    public class FormDialogButtons : ContentControl
    {
        /// <summary>
        /// The change callback copies each new command onto the OK button, so the button follows
        /// whatever is bound here.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(FormDialogButtons), new PropertyMetadata(null, (d, e) => ((FormDialogButtons)d).m_ok.Command = (ICommand)e.NewValue));

        /// <summary>
        /// IsDefault lets Enter press OK, and IsCancel on the Cancel button lets Escape press it.
        /// </summary>
        private readonly Button m_ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 0, 5, 0) };

        public FormDialogButtons()
        {
            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75 };
            // When the control is not inside a window, GetWindow gives null and the click does
            // nothing.
            cancel.Click += (sender, e) => Window.GetWindow(this)?.Close();
            var panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            panel.Children.Add(m_ok);
            panel.Children.Add(cancel);
            Content = panel;
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }
}
