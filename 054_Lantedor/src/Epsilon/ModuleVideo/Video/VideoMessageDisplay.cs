#pragma warning disable 1591

using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleVideo.Video {
    
    
    /// <summary>
    /// VideoMessageDisplay
    /// </summary>
    public class VideoMessageDisplay : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 8 "..\..\..\Video\VideoMessageDisplay.xaml"
        internal Lantedor.Epsilon.ModuleVideo.Video.VideoMessageDisplay ctl;
        
        #line default
        #line hidden
        
        
        #line 15 "..\..\..\Video\VideoMessageDisplay.xaml"
        internal System.Windows.Controls.StackPanel m_videoMessagesPanel;
        
        #line default
        #line hidden
        
        
        #line 27 "..\..\..\Video\VideoMessageDisplay.xaml"
        internal Lantedor.Windows.Controls.Animations.SpinningBallsAnimation m_waitingAnimation;
        
        #line default
        #line hidden
        
        
        #line 28 "..\..\..\Video\VideoMessageDisplay.xaml"
        internal System.Windows.Controls.TextBlock m_videoMessage;
        
        #line default
        #line hidden
        
        
        #line 85 "..\..\..\Video\VideoMessageDisplay.xaml"
        internal System.Windows.Controls.TextBlock m_blockingMessage;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

        static readonly System.Windows.DependencyProperty ShowDetailsButtonProperty = System.Windows.DependencyProperty.Register("ShowDetailsButton", typeof(bool), typeof(Lantedor.Epsilon.ModuleVideo.Video.VideoMessageDisplay), new System.Windows.PropertyMetadata(false));

        static readonly System.Windows.DependencyProperty SystemErrorProperty = System.Windows.DependencyProperty.Register("SystemError", typeof(SystemErrorInfo), typeof(Lantedor.Epsilon.ModuleVideo.Video.VideoMessageDisplay), new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(OnPropertySystemErrorChanged)));
        
        static readonly System.Windows.DependencyProperty VideoMessageProperty = System.Windows.DependencyProperty.Register("VideoMessage", typeof(string), typeof(Lantedor.Epsilon.ModuleVideo.Video.VideoMessageDisplay));
        
        static readonly System.Windows.DependencyProperty IsVideoQualityDegradedProperty = System.Windows.DependencyProperty.Register("IsVideoQualityDegraded", typeof(bool), typeof(Lantedor.Epsilon.ModuleVideo.Video.VideoMessageDisplay), new System.Windows.UIPropertyMetadata(false));
        
        static readonly System.Windows.DependencyProperty BlockingMessageProperty = System.Windows.DependencyProperty.Register("BlockingMessage", typeof(string), typeof(Lantedor.Epsilon.ModuleVideo.Video.VideoMessageDisplay));
        
        static readonly System.Windows.DependencyProperty IsWaitingProperty = System.Windows.DependencyProperty.Register("IsWaiting", typeof(bool), typeof(Lantedor.Epsilon.ModuleVideo.Video.VideoMessageDisplay), new System.Windows.PropertyMetadata(false));
        
        static readonly System.Windows.DependencyProperty IsReconnectButtonAvailableProperty = System.Windows.DependencyProperty.Register(nameof(IsReconnectButtonAvailable), typeof(bool), typeof(VideoMessageDisplay), new System.Windows.PropertyMetadata(false));

        public bool ShowDetailsButton
        {
            get
            {
                return (bool)GetValue(ShowDetailsButtonProperty);
            }

            set
            {
                SetValue(ShowDetailsButtonProperty, value);
            }
        }

        public SystemErrorInfo SystemError
        {
            get
            {
                return (SystemErrorInfo)GetValue(SystemErrorProperty);
            }
            set
            {
                SetValue(SystemErrorProperty, value);
            }
        }

        public string VideoMessage
        {
            get
            {
                return (string)GetValue(VideoMessageProperty);
            }
            set
            {
                SetValue(VideoMessageProperty, value);
            }
        }


        public bool IsVideoQualityDegraded
        {
            get
            {
                return (bool)GetValue(IsVideoQualityDegradedProperty);
            }
            set
            {
                SetValue(IsVideoQualityDegradedProperty, value);
            }
        }

        public string BlockingMessage
        {
            get
            {
                return (string)GetValue(BlockingMessageProperty);
            }
            set
            {
                SetValue(BlockingMessageProperty, value);
            }
        }

        public bool IsWaiting
        {
            get
            {
                return (bool)GetValue(IsWaitingProperty);
            }
            set
            {
                SetValue(IsWaitingProperty, value);
            }
        }

        /// <summary>
        /// If we show the reconnect button.
        /// </summary>
        public bool IsReconnectButtonAvailable
        {
            get
            {
                return (bool)GetValue(IsReconnectButtonAvailableProperty);
            }
            set
            {
                SetValue(IsReconnectButtonAvailableProperty, value);
            }
        }

        public VideoMessageDisplay()
        {
            InitializeComponent();
        }

        public void ClearMessages()
        {
            VideoMessage = null;
            SystemError = null;
            IsWaiting = false;
            ShowDetailsButton = false;
            IsReconnectButtonAvailable = false;
        }

        public void ShowError(string title, string description)
        {
            ClearMessages();

            SystemError = new SystemErrorInfo(title, description);
        }

        public void ShowError(Lantedor.Media.Events.ErrorDetails errorDetails)
        {
            ClearMessages();

            SystemErrorInfo errorInfo = null;
            if (errorDetails != null)
            {
                ReevaluateIsReconnectButtonAvailable(errorDetails.Code);

                var enumAttribute = errorDetails.Code.GetEnumerationAttribute();
                string title = Lantedor.Sentinel.Resources.TLanguage.GetString(enumAttribute.ResourceId);
                string description = (enumAttribute.ResourceIdDetails != -1) ? Lantedor.Sentinel.Resources.TLanguage.GetString(enumAttribute.ResourceIdDetails) : errorDetails.Details;

                errorInfo = new SystemErrorInfo(title, description);
            }
            SystemError = errorInfo;
        }

        public void ShowException(System.Exception exception)
        {
            ClearMessages();
            
            string title = Lantedor.Sentinel.Resources.TLanguage.GetString(9624);
            string description = exception.Message;
            string exceptionFile = Lantedor.IO.GlogFile.Write(exception);

            SystemError = new SystemErrorInfo(title, description, exceptionFile);
        }

        /// <summary>
        /// Reevaluates the state of the reconnect button for the given error code.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        private void ReevaluateIsReconnectButtonAvailable(Lantedor.Media.Events.ErrorCode errorCode)
        {
            IsReconnectButtonAvailable = errorCode != Lantedor.Media.Events.ErrorCode.GatewayProxyGatewayError;
        }

        /// <summary>
        /// Called when the system error changes.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The e.</param>
        private static void OnPropertySystemErrorChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            VideoMessageDisplay videoMessageDisplay = d as VideoMessageDisplay;
            if (videoMessageDisplay != null && videoMessageDisplay.SystemError != null)
            {
                videoMessageDisplay.VideoMessage = null;
                videoMessageDisplay.IsWaiting = false;
            }
        }

        public event System.EventHandler ShowDetails;

        public event System.EventHandler Reconnect;

        private void OnButtonDetailsClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ShowDetails != null)
                ShowDetails(this, System.EventArgs.Empty);
        }

        private void OnExceptionLinkClick(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.ToString()));
            e.Handled = true;
        }

        private void OnReconnectLinkClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Reconnect != null)
                Reconnect(this, System.EventArgs.Empty);
        }


        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Lantedor.VideoSurveillance.Module;component/video/videomessagedisplay.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Video\VideoMessageDisplay.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.ctl = ((Lantedor.Epsilon.ModuleVideo.Video.VideoMessageDisplay)(target));
            return;
            case 2:
            this.m_videoMessagesPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 3:
            this.m_waitingAnimation = ((Lantedor.Windows.Controls.Animations.SpinningBallsAnimation)(target));
            return;
            case 4:
            this.m_videoMessage = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 5:
            
            #line 39 "..\..\..\Video\VideoMessageDisplay.xaml"
            ((System.Windows.Documents.Hyperlink)(target)).Click += new System.Windows.RoutedEventHandler(this.OnButtonDetailsClick);
            
            #line default
            #line hidden
            return;
            case 6:
            
            #line 41 "..\..\..\Video\VideoMessageDisplay.xaml"
            ((System.Windows.Documents.Hyperlink)(target)).Click += new System.Windows.RoutedEventHandler(this.OnReconnectLinkClick);
            
            #line default
            #line hidden
            return;
            case 7:
            
            #line 69 "..\..\..\Video\VideoMessageDisplay.xaml"
            ((System.Windows.Documents.Hyperlink)(target)).Click += new System.Windows.RoutedEventHandler(this.OnReconnectLinkClick);
            
            #line default
            #line hidden
            return;
            case 8:
            
            #line 74 "..\..\..\Video\VideoMessageDisplay.xaml"
            ((System.Windows.Documents.Hyperlink)(target)).RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(this.OnExceptionLinkClick);
            
            #line default
            #line hidden
            return;
            case 9:
            this.m_blockingMessage = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }

    /// <summary>
    /// Structure storing information relative to a system error.
    /// </summary>
    public sealed class SystemErrorInfo
    {
        public string Description
        {
            get;
        }

        public string Title
        {
            get;
        }

        public System.Uri ExceptionFilePath
        {
            get;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemErrorInfo"/> class.
        /// </summary>
        public SystemErrorInfo()
            : this(string.Empty, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemErrorInfo"/> class.
        /// </summary>
        /// <param name="strTitle">The STR title.</param>
        /// <param name="strDescription">The STR description.</param>
        public SystemErrorInfo(string strTitle, string strDescription)
            : this(strTitle, strDescription, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemErrorInfo"/> class.
        /// </summary>
        /// <param name="strTitle">The STR title.</param>
        /// <param name="strDescription">The STR description.</param>
        /// <param name="strExceptionFilePath">The exception file path.</param>
        public SystemErrorInfo(string strTitle, string strDescription, string strExceptionFilePath)
        {
            Title = strTitle;
            Description = strDescription;
            ExceptionFilePath = string.IsNullOrEmpty(strExceptionFilePath) ? null : new System.Uri(strExceptionFilePath);
        }

        /// <summary>
        /// Gets a string containing the Title and the Description
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> containing the title and the description.
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0}: {1}", Title, Description);
        }
    }
}

#pragma warning restore 1591
