/*
 * A WPF user control that holds an EntityPagePresenter in a dependency property, so its XAML can
 * bind to it; the presenter is supplied after construction through Initialize.
 */
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Cardholder.Management.Panes
{
    /// <summary>
    /// Interaction logic for BottomPane.xaml
    /// </summary>
    public partial class BottomPane : UserControl, IDisposable
    {
        /// <summary>
        /// Registered without metadata, so the value defaults to null and changing it only updates
        /// bindings.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register(nameof(Presenter),
                                         typeof(EntityPagePresenter),
                                         typeof(BottomPane));

        public EntityPagePresenter Presenter
        {
            get => (EntityPagePresenter)GetValue(PresenterProperty);
            set => SetValue(PresenterProperty, value);
        }

        public BottomPane()
        {
            InitializeComponent();
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Until this runs, Presenter is null and presenter bindings resolve nothing.
        /// </summary>
        public void Initialize(EntityPagePresenter presenter)
        {
            Presenter = presenter;
        }
    }
}
