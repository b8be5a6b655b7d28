using Lantedor.Platform.Windows.Controls.Configurations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Interaction logic for CardholderPicturePage.xaml
    /// </summary>
    public partial class CardholderPicturePage : ConfigurationSubPageView<CardholderPicturePagePresenter>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CardholderPicturePage"/> class.
        /// </summary>
        public CardholderPicturePage()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        ///  Releases the unmanaged resources used by the view,
        ///  and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        ///  true to release both managed and unmanaged resources; false to releases only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first. The image selector is disposed only on the managed path,
            // when disposing is true.
            base.Dispose(disposing);

            if (disposing)
            {
                this.m_imageSelector.Dispose();
            }
        }

        /// <summary>
        /// Initializes the view and its image selector.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Runs after base initialization, so the selector receives the workspace as the base
            // has set it up.
            this.m_imageSelector.Initialize(this.Workspace);

        }

        #endregion
    }
}
