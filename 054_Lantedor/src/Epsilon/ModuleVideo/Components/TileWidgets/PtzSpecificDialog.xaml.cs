/*
 * Hosts a PTZ control specific to a protocol inside a workspace window and relays that control's
 * commands outward. Initialize first runs the base workspace initialization and then asks the
 * workspace's IPtzProtocolService for its builders. Only the first builder is used, to create the
 * specific dialog for the given protocol id and product code. When that dialog is a UserControl it
 * is exposed through PtzSpecificControl. Its PtzSpecificCommand events are re-raised by this
 * window until Dispose unsubscribes.
 */
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.VideoSurveillance.Interfaces.Ptz;
using Lantedor.VideoSurveillance.Interfaces.Services;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileWidgets
{
    /// <summary>
    /// Interaction logic for PtzSpecificDialog.xaml
    /// </summary>
    public partial class PtzSpecificDialog : WorkspaceWindow, IPtzSpecificDialog
    {
        /// <summary>
        /// Holds the hosted control; it stays null when no specific dialog is found or when the
        /// dialog is not a UserControl, because the `as` cast yields null.
        /// </summary>
        public static readonly DependencyProperty PtzSpecificControlProperty = DependencyProperty.Register("PtzSpecificControl", typeof(System.Windows.Controls.UserControl), typeof(PtzSpecificDialog), new UIPropertyMetadata());

        public System.Windows.Controls.UserControl PtzSpecificControl
        {
            get { return (System.Windows.Controls.UserControl)GetValue(PtzSpecificControlProperty); }
            set { SetValue(PtzSpecificControlProperty, value); }
        }


        private IPtzProtocolBuilder PtzProtocolBuilder { get; set; }
        private IPtzSpecificDialog SpecificDialog { get; set; }


        public event EventHandler<PtzSpecificCommandEventsArgs> PtzSpecificCommand;


        public PtzSpecificDialog()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Unsubscribing here keeps the hosted dialog's event from still referencing this window
        /// after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (SpecificDialog != null)
                    SpecificDialog.PtzSpecificCommand -= OnPtzSpecificCommand;
            }

            base.Dispose(disposing);
        }


        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }


        /// <summary>
        /// Forwards the inner dialog's command with this window as sender; with no subscribers it
        /// does nothing.
        /// </summary>
        private void OnPtzSpecificCommand(object sender, PtzSpecificCommandEventsArgs e)
        {
            if (PtzSpecificCommand != null)
                PtzSpecificCommand(this, e);
        }


        /// <summary>
        /// The base workspace initialization runs before the builder lookup, which reads Workspace.
        /// </summary>
        public void Initialize(IWorkspace workspace, int legayProtocolId, int capabilityProductCode)
        {
            Initialize(workspace);
            InitializePtzProtocolBuilders(legayProtocolId, capabilityProductCode);
        }


        /// <summary>
        /// Each step quietly stops on null or empty: no service, no builders, a null first builder
        /// or a null dialog leaves PtzSpecificControl unset and nothing subscribed.
        /// </summary>
        private void InitializePtzProtocolBuilders(int legayProtocolId, int capabilityProductCode)
        {
            var ptzProtocolService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<IPtzProtocolService>();
            if (ptzProtocolService != null)
            {
                var builders = ptzProtocolService.GetBuilders();
                if ((builders != null) && builders.Count > 0)
                {
                    PtzProtocolBuilder = builders[0];
                    if (PtzProtocolBuilder != null)
                    {
                        SpecificDialog = PtzProtocolBuilder.GetSpecificDlg(Workspace, legayProtocolId, capabilityProductCode);
                        if (SpecificDialog != null)
                        {
                            PtzSpecificControl = SpecificDialog as System.Windows.Controls.UserControl;
                            SpecificDialog.PtzSpecificCommand += OnPtzSpecificCommand;
                        }
                    }
                }
            }
        }
    }
}
