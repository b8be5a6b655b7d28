using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.IntrusionDetection.Ddk.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;

namespace Lantedor.Epsilon.ModuleIntrusionDetection.Configurations
{
    /// <summary>
    /// Interaction logic for IntrusionUnitPropertyPage.xaml
    /// </summary>
    public partial class IntrusionUnitPropertyPage : ConfigurationSubPageView
    {
        #region Constructors

        public IntrusionUnitPropertyPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// This method is used to create and fill the clear logs after download completed capability
        /// </summary>
        public Capability GetClearLogsAfterDownloadCompletedCapability()
        {
            // Reuses the bindings declared on the checkbox, so the capability reads and enables
            // the same source properties the checkbox is bound to.
            return new Capability(CapabilityType.ClearLogsAfterDownloadCompleted)
            {
                ValueBinding = m_chkClearLogAfterDownload.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty).ParentBinding,
                IsEnabledBinding = m_chkClearLogAfterDownload.GetBindingExpression(IsEnabledProperty).ParentBinding
            };
        }

        /// <summary>
        /// This method is used to handle the visibility of the clear logs after download completed control
        /// </summary>
        public void UpdateClearLogsAfterDownloadCompletedCapability(Boolean handleCapability)
        {
            // True collapses the checkbox and false shows it. Collapsed also frees its layout
            // space, unlike Hidden.
            if (handleCapability == true)
            {
                m_chkClearLogAfterDownload.Visibility = Visibility.Collapsed;
            }
            else
            {
               m_chkClearLogAfterDownload.Visibility = Visibility.Visible;
            }
        }

        #endregion
    }
}
