// Written from its callers in 054 (the video unit's properties tab; its XAML is not in the checkout: this plainest
// form is the presenter's view with the password box it resets, which keeps the password it was given).
using System.Security;
using Lantedor.Platform.Windows.Controls.Configurations;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    public class VideoUnitPropertyPage : ConfigurationSubPageView<VideoUnitPropertyPagePresenter>
    {
        /// <summary>The password the password box shows.</summary>
        public SecureString Password { get; private set; }

        /// <summary>Shows the unit's password again (after a refresh), dropping what the user typed.</summary>
        public void ResetPasswordBox(SecureString password)
        {
            Password = password;
        }
    }
}
