using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Converts guid to elevator floor.
    /// </summary>
    internal class GuidToElevatorFloorConverter : IValueConverter
    {
        /// <summary>
        /// Gets the presenter.
        /// </summary>
        /// <value>The presenter.</value>
        protected ElevatorAccessPagePresenter Presenter { get; set; }

        /// <summary>
        /// Initializes the converter with the presenter.
        /// </summary>
        /// <param name="presenter">The presenter.</param>
        public void Initialize(ElevatorAccessPagePresenter presenter)
        {
            Presenter = presenter;
        }

        /// <summary>
        /// Converts a guid to an elevator floor.
        /// </summary>
        [SuppressMessage("ReSharper", "RedundantAssignment")]
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If the value is not a Guid, null is returned. If it is a Guid, the result is
            // whatever FindFloor returns, which may be null. Presenter must be set through
            // Initialize before any Guid is converted.
            ElevatorFloor outputValue = null;
            if (value is Guid)
            {
                outputValue = Presenter.FindFloor((Guid)value);
            }

            return outputValue;
        }

        /// <summary>
        /// Converts an elevator floor back to its guid.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not an ElevatorFloor, including null, converts back to Guid.Empty.
            var outputValue = Guid.Empty;
            var floor = value as ElevatorFloor;
            if (floor != null)
            {
                outputValue = floor.Guid;
            }

            return outputValue;
        }
    }

    /// <summary>
    /// Converts the floor to a dynamic icon from the floors resource.
    /// </summary>
    internal sealed class GuidToElevatorFloorIconConverter : GuidToElevatorFloorConverter
    {
        /// <summary>
        /// Converts a guid to the icon of the elevator floor.
        /// </summary>
        [SuppressMessage("ReSharper", "RedundantAssignment")]
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null icon is returned when the floor cannot be found, so no image is shown in that
            // case.
            ImageSource outputValue = null;
            if (value is Guid)
            {
                var floor = Presenter.FindFloor((Guid)value);
                if (floor != null)
                {
                    outputValue = floor.Icon;
                }
            }

            return outputValue;
        }
    }

    /// <summary>
    /// Converts the floor to a dynamic floor logical order.
    /// </summary>
    internal sealed class GuidToElevatorFloorLogicalOrderConverter : GuidToElevatorFloorConverter
    {
        /// <summary>
        /// Converts a guid to the logical order of the elevator floor.
        /// </summary>
        [SuppressMessage("ReSharper", "RedundantAssignment")]
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // -1 is returned when the value is not a Guid or no floor matches, so callers can tell
            // a missing floor apart from any real logical order.
            int outputValue = -1;
            if (value is Guid)
            {
                var floor = Presenter.FindFloor((Guid)value);
                if (floor != null)
                {
                    outputValue = floor.LogicalOrder;
                }
            }

            return outputValue;
        }
    }

    /// <summary>
    /// Converts the floor to a dynamic floor name.
    /// </summary>
    internal sealed class GuidToElevatorFloorNameConverter : GuidToElevatorFloorConverter
    {
        /// <summary>
        /// Converts a guid to the name of the elevator floor.
        /// </summary>
        [SuppressMessage("ReSharper", "RedundantAssignment")]
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unknown floor or a value that is not a Guid shows as an empty string rather than
            // null.
            string outputValue = string.Empty;
            if (value is Guid)
            {
                ElevatorFloor floor = Presenter.FindFloor((Guid)value);
                if (floor != null)
                {
                    outputValue = floor.Name;
                }
            }

            return outputValue;
        }
    }
}
