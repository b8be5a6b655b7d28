using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Ties an access rule to a floor by the floor's Guid and reports floor changes to the
    /// presenter, which owns the page state.
    /// </summary>
    public class ElevatorAccessRule : DependencyObject
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public Guid Guid
        {
            get => (Guid)GetValue(GuidProperty);
            set => SetValue(GuidProperty, value);
        }

        /// <summary>
        /// Gets or sets the access rule icon.
        /// </summary>
        /// <value>
        /// The access rule icon.
        /// </value>
        public ImageSource AccessRuleIcon
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the floor.
        /// </summary>
        /// <value>
        /// The floor.
        /// </value>
        public Guid Floor
        {
            get => (Guid)GetValue(FloorProperty);
            set => SetValue(FloorProperty, value);
        }

        /// <summary>
        /// Gets the floor logical order.
        /// </summary>
        /// <value>
        /// The floor logical order.
        /// </value>
        public int FloorLogicalOrder
        {
            get
            {
                var floor = Presenter?.FindFloor(Floor);
                // Returns -1 when there is no presenter or the presenter does not find the floor,
                // so a rule with an unresolved floor gets a value distinct from any floor's real
                // order.
                return floor?.LogicalOrder ?? -1;
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        /// <summary>
        /// Gets or sets the presenter.
        /// </summary>
        /// <value>
        /// The presenter.
        /// </value>
        public ElevatorAccessPagePresenter Presenter { get; set; }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Sets the icon only when this method is called; until then AccessRuleIcon is null.
            AccessRuleIcon = ImageProvider.GetImageSource(Images.SmallImage.AccessRule);
        }

        /// <summary>
        /// Called when the floor property has changed.
        /// </summary>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        public void OnFloorChanged(DependencyPropertyChangedEventArgs e)
        {
            // Changes made while the presenter is idle, such as loading saved settings, do not
            // raise a configuration change; only edits made in another state mark the page as
            // changed.
            if (Presenter != null && Presenter.State != ConfigurationSubPagePresenter.ModelState.Idle)
            {
                Presenter.FireConfigurationChanged();
            }
        }
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "d is null; not an issue")]
        private static void OnFloorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A WPF callback may receive any DependencyObject, so a non-rule is ignored and does
            // not throw.
            var rule = d as ElevatorAccessRule;
            rule?.OnFloorChanged(e);
        }

        /// <summary>
        /// The floor dependency property.
        /// </summary>
        public static readonly DependencyProperty FloorProperty = DependencyProperty.Register("Floor", typeof(Guid), typeof(ElevatorAccessRule),
            new PropertyMetadata(Guid.Empty, OnFloorPropertyChanged));

        /// <summary>
        /// The Access rule dependency property.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(ElevatorAccessRule), new PropertyMetadata("Access rule"));

        /// <summary>
        /// The Guid dependency property.
        /// </summary>
        public static readonly DependencyProperty GuidProperty = DependencyProperty.Register("Guid", typeof(Guid), typeof(ElevatorAccessRule));
    }
}
