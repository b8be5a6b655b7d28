/*
 * Backs a camera tile widget that binds its talk, listen and bookmark buttons to the matching
 * workspace commands and adds those same commands to the "Camera" category of the "Tile" command
 * menu. Initialize does the button binding first and then the menu registration. Each time the
 * tile's data changes, the widget decides which video content, if any, its record button controls.
 * Clicking the button then starts or stops recording on that content.
 */
namespace Lantedor.Epsilon.ModuleVideo.Components.TileWidgets
{
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Tiles.Plugins.Dashboard;
    using Lantedor.Workspace;
    using Lantedor.Workspace.Commands;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CameraWidgetLight.xaml
    /// </summary>
    public sealed partial class CameraWidgetLight : TileWidgetViewPlugin
    {
        #region Fields

        /// <summary>
        /// The content the record button acts on. It is set in OnCurrentDataChanged and stays null
        /// unless the current data is IVideoContent whose CanDisplayVideo is false.
        /// </summary>
        IVideoContent m_content;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraWidgetLight"/> class.
        /// </summary>
        public CameraWidgetLight()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Initialization method for workspace plugin.
        /// </summary>
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);

            m_btnTalk.Initialize(workspace, WorkspaceCommands.ToggleTalk);
            m_btnListen.Initialize(workspace, WorkspaceCommands.ToggleListen);
            m_btnBookmark.Initialize(workspace, WorkspaceCommands.AddBookmark);

            // This runs last, after base.Initialize, because it reads the Workspace property to
            // reach the command manager.
            RegisterCommands();
        }

        private void RegisterCommands()
        {
            ICommandMenu commandMenu = Workspace.CommandManager.Menus["Tile"];
            // If the "Tile" menu lookup gives null, no category or command is added.
            if (commandMenu != null)
            {
                // The category is created before the AddCommand calls that refer to it by the name
                // "Camera". The commands are then added in the order bookmark, talk, listen.
                commandMenu.AddCommandCategory("Camera", 5, ImageProvider.GetImageSource(Images.SmallImage.Camera));
                commandMenu.AddCommand("Camera", WorkspaceCommands.AddBookmark);
                commandMenu.AddCommand("Camera", WorkspaceCommands.ToggleTalk);
                commandMenu.AddCommand("Camera", WorkspaceCommands.ToggleListen);
            }
        }

        /// <summary>
        /// Called when the current tile's data object is changed.
        /// This method can be useful to dispose events, stop recording, etc... anything that's related 
        /// to the <see cref="CurrentData" /> object.
        /// </summary>
        protected override void OnCurrentDataChanged()
        {
            base.OnCurrentDataChanged();
            // The as-cast yields null for data that is not IVideoContent. For example, content
            // with CanDisplayVideo true sets m_content to null, while false keeps it.
            var vSource = CurrentData as IVideoContent;
            if (vSource != null)
            {
                if (vSource.CanDisplayVideo == false)
                {
                    m_content = vSource;
                }
                else
                {
                    m_content = null;
                }
            }
            else
            {
                m_content = null;
            }
        }

        void OnButtonRecordClick(object sender, EventArgs e)
        {
            if (m_content != null)
            {
                // Requested and Stopped start recording, and Recording stops it. Any other state,
                // or null content, does nothing.
                switch (m_content.Recording)
                {
                    case RecordingState.Requested:
                    case RecordingState.Stopped:
                        m_content.StartRecording();
                        break;
                    case RecordingState.Recording:
                        m_content.StopRecording();
                        break;
                }
            }
        }
    }
}
