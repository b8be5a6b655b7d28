/*
 * Code-behind for a sliding notification shown with an export Result. Setting Result runs a
 * property-changed callback that fills ResultMessage and ResultAction with localized strings. All
 * three are dependency properties, so they can be bound. The action button either opens the vault
 * through the workspace's IVideoService on Success, or returns the notification token to the
 * caller's callback in every other case.
 */
using System;
using System.Windows;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Windows.Controls;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Workspace;

namespace Lantedor.Epsilon.ModuleVideo.Export
{
    /// <summary>
    /// Interaction logic for VideoExportNotification.xaml
    /// </summary>
    public partial class VideoExportNotification : SlidingNotificationBase
    {
        #region Private fields

        /// <summary>
        /// Binding to displayed action string
        /// </summary>
        public static readonly DependencyProperty ResultActionProperty =
            DependencyProperty.Register("ResultAction", typeof(string), typeof(VideoExportNotification),
                                        new PropertyMetadata(string.Empty));

        /// <summary>
        /// Binding to displayed message string
        /// </summary>
        public static readonly DependencyProperty ResultMessageProperty =
            DependencyProperty.Register("ResultMessage", typeof(string), typeof(VideoExportNotification),
                                        new PropertyMetadata(string.Empty));

        /// <summary>
        /// Binding to the export result
        /// </summary>
        public static readonly DependencyProperty ResultProperty =
            DependencyProperty.Register("Result", typeof(Result?), typeof(VideoExportNotification),
                                        new PropertyMetadata(null, OnPropertyResultChanged));

        /// <summary>
        /// The caller's callback. It may be null, and then clicking the action button on a
        /// non-success result does nothing.
        /// </summary>
        private readonly Action<Guid> m_callback;
        private readonly Guid m_notificationToken;
        private readonly IVideoService m_videoService;

        #endregion

        /// <summary>
        /// Overrides the display lifetime from SlidingNotificationBase. Its unit is defined by the
        /// base class.
        /// </summary>
        public override double Lifetime => 4000;

        public Result? Result
        {
            get => (Result?)GetValue(ResultProperty);
            set => SetValue(ResultProperty, value);
        }

        public string ResultAction
        {
            get => (string)GetValue(ResultActionProperty);
            set => SetValue(ResultActionProperty, value);
        }

        public string ResultMessage
        {
            get => (string)GetValue(ResultMessageProperty);
            set => SetValue(ResultMessageProperty, value);
        }

        /// <summary>
        /// The workspace passed in must also be a Lantedor.Workspace.IWorkspace, since the cast
        /// below throws otherwise. The token is handed back to the callback so the caller knows
        /// which notice asked for a retry.
        /// </summary>
        public VideoExportNotification(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Guid notificationToken, Result result, Action<Guid> callback)
        {
            // The XAML is loaded first, and only then is Result set, which fills in the texts.
            InitializeComponent();

            m_notificationToken = notificationToken;
            m_callback = callback;

            // The default value of Result is null and this argument is never null, so the change
            // callback always fires here and the message and action are filled during
            // construction.
            Result = result;
            m_videoService = ((Lantedor.Workspace.IWorkspace)workspace).Services.Get<IVideoService>();
        }

        /// <summary>
        /// WPF requires a static change callback. It forwards to the instance, and the "as" cast
        /// ignores any other object type.
        /// </summary>
        private static void OnPropertyResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var videoExportNotification = d as VideoExportNotification;
            videoExportNotification?.OnResultChanged();
        }

        private void OnButtonActionClicked(object sender, RoutedEventArgs e)
        {
            // Only Success opens the vault. For example, both PartialSuccess and Failure reach the
            // else branch and call m_callback(m_notificationToken), which matches the shared
            // action text both cases receive in OnResultChanged.
            if (Result == Lantedor.Synergis.Common.Enumerations.Result.Success)
            {
                m_videoService.ShowVault();
            }
            else
            {
                m_callback?.Invoke(m_notificationToken);
            }
        }

        private void OnResultChanged()
        {
            // A null Result gets the same message and action as the default branch.
            if (Result != null)
            {
                switch (Result.Value)
                {
                    case Lantedor.Synergis.Common.Enumerations.Result.Success:
                        ResultMessage = TLanguage.GetString(2652);
                        ResultAction = TLanguage.GetString(10417);
                        break;
                    case Lantedor.Synergis.Common.Enumerations.Result.PartialSuccess:
                        ResultMessage = TLanguage.GetString(10784);
                        ResultAction = TLanguage.GetString(9363);
                        break;
                    default:
                        // The localized format string gets an empty string for its placeholder.
                        ResultMessage = string.Format(TLanguage.GetString(3659), string.Empty);
                        ResultAction = TLanguage.GetString(9363);
                        break;
                }
            }
            else
            {
                ResultMessage = string.Format(TLanguage.GetString(3659), string.Empty);
                ResultAction = TLanguage.GetString(9363);
            }
        }
    }
}
