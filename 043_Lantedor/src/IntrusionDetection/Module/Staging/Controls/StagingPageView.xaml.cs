/*
 * Exposes a staging view model on a user control as a dependency property, so XAML, styles or
 * bindings can assign it; the constructor only loads the markup.
 */
using Lantedor.IntrusionDetection.DataModel.Scheduling;
using Lantedor.IntrusionDetection.DataModel.Users;
using Lantedor.IntrusionDetection.Module.Staging.ViewModels;
using Lantedor.IntrusionDetection.Module.ViewModels;
using Lantedor.IntrusionDetection.Routables;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.IntrusionDetection.Module.Staging.Controls
{
    /// <summary>
    /// Interaction logic for StagingPageView.xaml
    /// </summary>
    internal partial class StagingPageView : UserControl
    {
        /// <summary>
        /// The registered default is null, so ViewModel reads null until something assigns it. This
        /// value is stored separately from DataContext.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(
                nameof(ViewModel), typeof(StagingViewModel), typeof(StagingPageView), new PropertyMetadata(null));

        public StagingViewModel ViewModel
        {
            get
            {
                return (StagingViewModel)this.GetValue(ViewModelProperty);
            }
            set
            {
                this.SetValue(ViewModelProperty, value);
            }
        }

        public StagingPageView()
        {
            InitializeComponent();
        }
    }
}
