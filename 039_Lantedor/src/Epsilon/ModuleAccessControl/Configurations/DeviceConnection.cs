using System;
using System.Windows;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Represents a device connection item.
    /// </summary>
    public class DeviceConnection : DependencyObject, IDisposable
    {
        /// <summary>
        /// Using DependencyProperty as the backing store for Name.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(DeviceConnection));

        /// <summary>
        /// Using DependencyProperty as the backing store for Selection.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty SelectionProperty = DependencyProperty.Register("Selection", typeof(Guid), typeof(DeviceConnection));

        /// <summary>
        /// The page is fixed at construction and only exposed through Page; it is never replaced
        /// afterwards.
        /// </summary>
        private readonly DoorHardwarePage m_hardwarePage;

        /// <summary>
        /// Gets or sets the access point associated with this connection.
        /// </summary>
        public IBOAccessPoint AccessPoint { get; set; }

        /// <summary>
        /// Gets or sets the control associated with this connection.
        /// </summary>
        public DeviceConnectionCtl Control { get; set; }

        /// <summary>
        /// Gets the initial selection.
        /// </summary>
        public Guid InitialSelection { get; private set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        /// <summary>
        /// Gets the page associated with this connection.
        /// </summary>
        public DoorHardwarePage Page => m_hardwarePage;

        /// <summary>
        /// Gets or sets the selection.
        /// </summary>
        public Guid Selection
        {
            get => (Guid)GetValue(SelectionProperty);
            set => SetValue(SelectionProperty, value);
        }

        /// <summary>
        /// Gets or sets the type of the device selection.
        /// </summary>
        public DeviceType SelectionType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConnection" /> class.
        /// </summary>
        /// <param name="accessPoint">The access point.</param>
        /// <param name="selectionType">Type of the device selection.</param>
        /// <param name="hardwarePage">The hardware page.</param>
        public DeviceConnection(IBOAccessPoint accessPoint, DeviceType selectionType, DoorHardwarePage hardwarePage)
        {
            m_hardwarePage = hardwarePage;

            AccessPoint = accessPoint;
            // The starting device is kept apart from Selection so a later change back to it can be
            // recognised and reported as no change at all.
            InitialSelection = Selection = accessPoint.Device;
            SelectionType = selectionType;

            // Access point types not listed here leave Name unset, so the row label stays empty.
            switch (accessPoint.AccessPointType)
            {
                case AccessPointType.Entry:
                    Name = TLanguage.GetString(501);
                    break;

                case AccessPointType.Exit:
                    Name = TLanguage.GetString(568);
                    break;

                case AccessPointType.EmergencyPush:
                    Name = TLanguage.GetString(1026);
                    break;

                case AccessPointType.ExitPush:
                    Name = TLanguage.GetString(571);
                    break;

                case AccessPointType.ElevatorPush1:
                    Name = TLanguage.GetString(2079);
                    break;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        public void Dispose(bool disposing)
        {
            // Nothing unmanaged is held here, so a call with false does nothing.
            if (disposing)
            {
                if (Control != null)
                {
                    // The control is released with the connection and the reference dropped, so a
                    // second Dispose call skips it.
                    Control.Dispose(true);
                    Control = null;
                }
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Saves this connection.
        /// </summary>
        public void Save()
        {
            // Only the device id is written back, and only when Save is called; until then the
            // access point keeps its original device whatever the operator picks.
            AccessPoint.Device = Selection;
        }
    }
}
