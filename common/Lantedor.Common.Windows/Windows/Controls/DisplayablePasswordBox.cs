using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    /// <summary>A password box whose text the user can show: a password box and a check box that shows its text.</summary>
    public class DisplayablePasswordBox : UserControl
    {
        private readonly PasswordBox m_passwordBox = new PasswordBox();
        private readonly TextBox m_textBox = new TextBox { Visibility = System.Windows.Visibility.Collapsed };

        public DisplayablePasswordBox()
        {
            var show = new CheckBox { Content = "Show" };
            show.Checked += (sender, e) =>
            {
                m_textBox.Text = m_passwordBox.Password;
                m_textBox.Visibility = System.Windows.Visibility.Visible;
                m_passwordBox.Visibility = System.Windows.Visibility.Collapsed;
            };
            show.Unchecked += (sender, e) =>
            {
                m_passwordBox.Password = m_textBox.Text;
                m_textBox.Text = string.Empty;
                m_passwordBox.Visibility = System.Windows.Visibility.Visible;
                m_textBox.Visibility = System.Windows.Visibility.Collapsed;
            };
            var panel = new DockPanel();
            DockPanel.SetDock(show, Dock.Right);
            panel.Children.Add(show);
            panel.Children.Add(m_passwordBox);
            panel.Children.Add(m_textBox);
            Content = panel;
        }

        /// <summary>The password typed.</summary>
        public string Password => m_textBox.Visibility == System.Windows.Visibility.Visible ? m_textBox.Text : m_passwordBox.Password;

        /// <summary>Clears the password.</summary>
        public void Reset()
        {
            m_passwordBox.Clear();
            m_textBox.Clear();
        }
    }
}
