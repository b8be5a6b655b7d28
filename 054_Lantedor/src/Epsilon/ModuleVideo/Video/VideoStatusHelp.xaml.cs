using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    /// <summary>
    /// Interaction logic for VideoStatusHelp.xaml
    /// </summary>
    public partial class VideoStatusHelp : UserControl
    {
        /// <summary>
        /// Help dependency property
        /// </summary>
        public static readonly DependencyProperty HelpProperty = DependencyProperty.Register("Help", typeof(string),
            typeof(VideoStatusHelp), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Status dependency property
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status",
            typeof(string), typeof(VideoStatusHelp), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the help.
        /// </summary>
        /// <value>
        /// The help.
        /// </value>
        public string Help
        {
            get
            {
                return (string)GetValue(HelpProperty);
            }
            set
            {
                SetValue(HelpProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public string Status
        {
            get
            {
                return (string)GetValue(StatusProperty);
            }
            set
            {
                SetValue(StatusProperty, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoStatusHelp"/> class.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="help">The help.</param>
        public VideoStatusHelp(string status,
            string help)
        {
            // InitializeComponent must run first so the XAML bindings on Status and Help exist
            // before the constructor assigns the values they display.
            this.InitializeComponent();

            // A null status or help is stored as given and replaces the empty-string default, so
            // the bound text block then shows nothing.
            this.Status = status;
            this.Help = help;
        }

        /// <summary>
        /// Handles the Click event of the ButtonSeeVideoTroubleshooting control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonSeeVideoTroubleshooting(object sender, RoutedEventArgs e)
        {
            // The help file and the topic path both follow the current UI culture, so switching
            // language changes both the file opened and the topic looked up.
            string helpFilePath = GlobalDefinitions.RetrieveHelpFilePath(ApplicationType.ClientSecurityDesk, TLanguage.CurrentCulture);
            string topic = "/Topics/SecurityCenter/" + TLanguage.CurrentCulture.DisplayName + "/T_SC_TroubleshootingNoLiveVideo.html";
            try
            {
                // ShowHelp gets a null parent, so the help window is not owned by this control. An
                // ArgumentException here, such as one from an unusable help path, is swallowed and
                // the click then does nothing.
                System.Windows.Forms.Help.ShowHelp(null, helpFilePath, System.Windows.Forms.HelpNavigator.Topic, topic);
            }
            catch (ArgumentException)
            {
            }
        }
    }
}
