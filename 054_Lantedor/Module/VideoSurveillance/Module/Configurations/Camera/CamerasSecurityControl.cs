// Written from its callers in 054 (the initial configuration wizard, whose XAML holds it: the cameras' user and
// password, and whether they are reached over HTTPS). Its plainest form: the three fields, stacked.
using System.Security;
using System.Windows.Controls;

namespace Lantedor.VideoSurveillance.Module.Configurations.Camera
{
    public partial class CamerasSecurityControl : System.Windows.Controls.UserControl
    {
        private readonly TextBox m_username = new TextBox();
        private readonly PasswordBox m_password = new PasswordBox();
        private readonly CheckBox m_usesHttps = new CheckBox { Content = "HTTPS" };

        public CamerasSecurityControl()
        {
            var fields = new StackPanel();
            fields.Children.Add(m_username);
            fields.Children.Add(m_password);
            fields.Children.Add(m_usesHttps);
            Content = fields;
        }

        /// <summary>The user the cameras are logged on with; empty for the cameras' default.</summary>
        public string Username
        {
            get { return m_username.Text; }
            set { m_username.Text = value; }
        }

        public SecureString Password => m_password.SecurePassword;

        public bool UsesHttps => m_usesHttps.IsChecked == true;

        public void ResetPassword()
        {
            m_password.Clear();
        }
    }
}
