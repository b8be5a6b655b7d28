using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Epsilon.Common.Extensions;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Windows.Controls;
using Path=System.IO.Path;

namespace Lantedor.Epsilon.ModuleVideo.Controls
{
    /// <summary>
    /// Create a customized sliding notification
    /// </summary>
    public partial class SnapshotSlidingNotification : SlidingNotificationBase
    {
        /// <summary>
        /// dependency property
        /// </summary>
        public static readonly DependencyProperty ImageNameProperty = DependencyProperty.Register(
        "ImageName", typeof(string), typeof(SnapshotSlidingNotification));

        /// <summary>
        /// dependency property
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
        "ImageSource", typeof(BitmapImage), typeof(SnapshotSlidingNotification));
        #region Properties

        /// <summary>
        /// The image name
        /// </summary>
        public string ImageName
        {
            get { return (string)GetValue(ImageNameProperty); }
            set { SetValue(ImageNameProperty, value); }
        }

        /// <summary>
        /// The image source
        /// </summary>
        public BitmapImage ImageSource
        {
            get { return (BitmapImage)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the workspace.
        /// </summary>
        protected IWorkspace Workspace { get; set; }
        #endregion
        #region Constructor

        /// <summary>
        /// SnapshotSlidingNotification UI Constructor
        /// </summary>
        public SnapshotSlidingNotification() : base()
        {
            InitializeComponent();
        }
        #endregion
        #region Event Handlers

        /// <summary>
        /// Perform the action if user decides to view the snapshot
        /// navigate to the vault type 
        /// </summary>
        /// <param name="sender"> The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            // Without a workspace the click only closes the notification.
            if (Workspace != null)
            {
                string tag = ImageName;
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.BrowseVault, tag);
            }
            // The notification closes on every click, whether or not the browse command ran.
            Kill();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Initialize the UI
        /// </summary>
        /// <param name="source">the path to the image</param>
        /// <param name="workspace">The workspace</param>
        public void Initialize(string source, IWorkspace workspace)
        {
            Workspace = workspace;
            // File.ReadAllBytes throws if the path is missing or unreadable, so Initialize fails
            // before ImageName is set.
            ImageSource = LoadImageToMemory(source);
            // Only the file name without folder or extension is kept, e.g.
            // "C:\snaps\cam1_0930.jpg" gives "cam1_0930". This is the tag handed to BrowseVault.
            ImageName = Path.GetFileNameWithoutExtension(source);
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Reads the image file into memory and returns it as a frozen bitmap.
        /// </summary>
        /// <param name="path">The path to the image file.</param>
        /// <returns>The loaded bitmap.</returns>
        private BitmapImage LoadImageToMemory(string path)
        {
            // The whole file is read into a MemoryStream first so the bitmap holds no handle on
            // the snapshot file, and the file can be moved or deleted while the notification is
            // showing.
            BitmapImage bitmap = new BitmapImage();

            MemoryStream memoryStream = new MemoryStream(File.ReadAllBytes(path));

            bitmap.BeginInit();
            bitmap.StreamSource = memoryStream;
            bitmap.EndInit();
            // Freezing makes the bitmap read-only and usable from threads other than the one that
            // created it. With the default cache option the pixels are decoded at EndInit, so the
            // stream is not read again after this.
            bitmap.Freeze();

            return bitmap;
        }
        #endregion
    }
}
