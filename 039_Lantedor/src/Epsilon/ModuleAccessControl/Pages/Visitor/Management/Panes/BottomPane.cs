/*
 * Keeps an entity page presenter in a registered dependency property, which a caller sets through
 * Initialize after the pane is constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Visitor.Management.Panes
{
    /// <summary>
    /// Interaction logic for BottomPane.xaml
    /// </summary>
    public partial class BottomPane : IDisposable
    {
        #region Dependency Properties

        /// <summary>
        /// No default metadata is given, so Presenter reads null until Initialize or the setter
        /// assigns a value.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register(nameof(Presenter), typeof(EntityPagePresenter), typeof(BottomPane));


        public EntityPagePresenter Presenter
        {
            get { return (EntityPagePresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public BottomPane()
        {
            // Loads the pane's XAML-defined content, which the generated partial class supplies.
            InitializeComponent();
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {

        }

        #endregion

        #region Methods

        public void Initialize(EntityPagePresenter presenter)
        {
            // Assigns through the dependency property rather than a field, so the value lives in
            // the property system.
            Presenter = presenter;
        }

        #endregion
    }
}
