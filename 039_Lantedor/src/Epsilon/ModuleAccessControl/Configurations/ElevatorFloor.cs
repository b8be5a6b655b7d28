using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// One elevator floor on the configuration page. Sorting follows LogicalOrder, and floors with
    /// equal order compare as equal whatever their name or Guid.
    /// </summary>
    public class ElevatorFloor : DependencyObject, IComparable<ElevatorFloor>, ICloneable
    {
        /// <summary>
        /// Gets or sets the attached cameras.
        /// </summary>
        /// <value>
        /// The attached cameras.
        /// </value>
        public List<ICameraPtzCommand> AttachedCameras
        {
            get => (List<ICameraPtzCommand>)GetValue(AttachedCamerasProperty);
            set => SetValue(AttachedCamerasProperty, value);
        }

        /// <summary>
        /// Gets or sets the floor tracking.
        /// </summary>
        /// <value>
        /// The floor tracking.
        /// </value>
        public Guid FloorTracking
        {
            get => (Guid)GetValue(FloorTrackingProperty);
            set => SetValue(FloorTrackingProperty, value);
        }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public ImageSource Icon { get; set; }

        /// <summary>
        /// Gets or sets the logical order.
        /// </summary>
        /// <value>
        /// The logical order.
        /// </value>
        public int LogicalOrder { get; set; }

        /// <summary>
        /// Gets or sets the floor name.
        /// </summary>
        /// <value>
        /// The floor name.
        /// </value>
        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        /// <summary>
        /// Gets or sets the push button relay.
        /// </summary>
        /// <value>
        /// The push button relay.
        /// </value>
        public Guid PushButtonRelay
        {
            get => (Guid)GetValue(PushButtonRelayProperty);
            set => SetValue(PushButtonRelayProperty, value);
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // Icon is not copied, so a clone has a null Icon until one is set. AttachedCameras
            // copies the list reference, so the original and the clone share one list, and adding
            // to it through either one changes both.
            return new ElevatorFloor
            {
                AttachedCameras = AttachedCameras,
                FloorTracking = FloorTracking,
                Guid = Guid,
                LogicalOrder = LogicalOrder,
                Name = Name,
                PushButtonRelay = PushButtonRelay
            };
        }

        /// <summary>
        /// Compare current floor to another one for sorting.
        /// </summary>
        /// <param name="other">The other Floor.</param>
        /// <returns>
        /// -1, 0, 1 based on LogicalOrders
        /// </returns>
        public int CompareTo(ElevatorFloor other)
        {
            // Throws NullReferenceException when other is null. Ascending order means a floor with
            // LogicalOrder 1 sorts before a floor with 2.
            return LogicalOrder.CompareTo(other.LogicalOrder);
        }

        /// <summary>
        /// Refreshes the devices.
        /// </summary>
        public void RefreshDevices()
        {
            // Saves both relays before clearing them so they can be put back afterwards.
            var push = PushButtonRelay;
            var floor = FloorTracking;
            // Setting both to Guid.Empty and then back to the saved values raises two changes on
            // each property, even though the final values are the same as before, so anything
            // bound to them reloads. This relies on the current values not being Guid.Empty,
            // because a property that was already empty does not change and raises nothing.
            PushButtonRelay = FloorTracking = Guid.Empty;
            PushButtonRelay = push;
            FloorTracking = floor;
        }

        /// <summary>
        /// The attached cameras dependency property.
        /// </summary>
        public static readonly DependencyProperty AttachedCamerasProperty = DependencyProperty.Register("AttachedCameras", typeof(List<ICameraPtzCommand>), typeof(ElevatorFloor), new PropertyMetadata(null));

        /// <summary>
        /// The floor tracking dependency property.
        /// </summary>
        public static readonly DependencyProperty FloorTrackingProperty = DependencyProperty.Register("FloorTracking", typeof(Guid), typeof(ElevatorFloor));

        /// <summary>
        /// The floor name dependency property.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(ElevatorFloor), new PropertyMetadata(string.Empty));

        /// <summary>
        /// The push button relay dependency property.
        /// </summary>
        public static readonly DependencyProperty PushButtonRelayProperty = DependencyProperty.Register("PushButtonRelay", typeof(Guid), typeof(ElevatorFloor));
    }
}
