/*
 * Shows a sliding notification with the outcome of an archive transfer and one action button. The
 * constructor stores the transfer group type, the token and the callback before it assigns Result.
 * This order matters because assigning Result raises OnResultChanged, which reads the group type
 * to build the message. The message and action label are exposed as dependency properties for the
 * XAML to bind to. Clicking the action button hands the stored token back to the caller's
 * callback, which lets the caller tell which notification was used.
 */
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Workspace;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.Notifications
{
    /// <summary>
    ///   Notification for transfers.
    /// </summary>
    public partial class ArchiveTransferNotification : SlidingNotificationBase
    {
        #region Overriden Properties

        public override double Lifetime => 4000.0d;

        #endregion

        #region Dependency  Properties

        /// <summary>
        /// Bindable text for the action button, filled in each time Result changes.
        /// </summary>
        public static readonly DependencyProperty ResultActionProperty = DependencyProperty.Register(nameof(ResultAction), typeof(string), typeof(ArchiveTransferNotification), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ResultMessageProperty = DependencyProperty.Register(nameof(ResultMessage), typeof(string), typeof(ArchiveTransferNotification), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Registered with a change callback so that every new Result rebuilds ResultMessage and
        /// ResultAction.
        /// </summary>
        public static readonly DependencyProperty ResultProperty = DependencyProperty.Register(
            nameof(Result), typeof(Result?), typeof(ArchiveTransferNotification),
            new PropertyMetadata(null, OnPropertyResultChanged));

        /// <summary>
        /// Dependency property callbacks are static, so this one forwards the change to the
        /// instance.
        /// </summary>
        private static void OnPropertyResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ArchiveTransferNotification ctl)
            {
                ctl.OnResultChanged();
            }
        }

        #endregion

        #region Fields

        private readonly Guid m_notificationToken;

        #endregion

        #region Properties Dependency

        /// <summary>
        /// The result
        /// </summary>
        public Result? Result
        {
            get
            {
                return (Result?)GetValue(ResultProperty);
            }

            set
            {
                SetValue(ResultProperty, value);
            }
        }

        /// <summary>
        /// The result action
        /// </summary>
        public string ResultAction
        {
            get { return (string)GetValue(ResultActionProperty); }
            set { SetValue(ResultActionProperty, value); }
        }
        /// <summary>
        /// The result message
        /// </summary>
        public string ResultMessage
        {
            get { return (string)GetValue(ResultMessageProperty); }
            set { SetValue(ResultMessageProperty, value); }
        }

        #endregion

        /// <summary>
        ///   Initializes a new instance of the <see cref="ArchiveTransferNotification" /> class.
        /// </summary>
        public ArchiveTransferNotification(IWorkspace workspace, 
            TransferGroupType transferGroupType, 
            Guid notificationToken, 
            Result result, Action<Guid> callback)
        {
            InitializeComponent();
            m_transferGroupType = transferGroupType;
            m_callback = callback;
            m_notificationToken = notificationToken;
            // This must stay last. The default Result is null and the argument is not nullable, so
            // this assignment always raises the change callback, and that callback needs
            // m_transferGroupType already set.
            Result = result;
        }
        
        private readonly Action<Guid> m_callback;
        private readonly TransferGroupType m_transferGroupType;

        private void OnButtonActionClicked(object sender, RoutedEventArgs e)
        {
            // If no callback was supplied, the button does nothing.
            m_callback?.Invoke(m_notificationToken);
        }

        private void OnResultChanged()
        {
            // Any value other than Success, including null, gets the error text.
            var message = Result == Lantedor.Synergis.Common.Enumerations.Result.Success ? TLanguage.GetString(TID.Entity_Finished) : TLanguage.GetString(TID.Entity_Error);

            // If the group type has no attribute, the bare status text is used.
            var enumAttribute = m_transferGroupType.GetEnumerationAttribute();
            if (enumAttribute != null)
            {
                // The result is the group type's resource text, a space, and the status text in
                // lower case. For example, a group text G with the finished status gives "G"
                // followed by the lowercased finished string.
                message = $"{TLanguage.GetString(enumAttribute.ResourceId)} {message.ToLower()}";
            }

            ResultMessage = message;

            // The action label is the same whatever the outcome.
            ResultAction = TLanguage.GetString(TID.TransferUpload_View);
        }
    }
}
