/*
 * Holds one device's wiring to an access point for binding: the device's Guid and name, the enum
 * type listing the roles its kind of device can take, and the access point role currently chosen.
 * The constructor derives the starting role from the access point type and side. Every later
 * change to SelectedAccessPoint invokes the callback passed to the constructor.
 */
using System;
using System.Windows;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    public class WiringAssociationItem : DependencyObject
    {
        public delegate void ItemChangedCallback();
        /// <summary>
        /// Invoked on each SelectedAccessPoint change; when null, changes are not reported.
        /// </summary>
        private readonly ItemChangedCallback m_itemChanged;

        public Guid Device
        {
            get { return (Guid)GetValue(DeviceProperty); }
            set { SetValue(DeviceProperty, value); }
        }
        public string DeviceName
        {
            get { return (string)GetValue(DeviceNameProperty); }
            set { SetValue(DeviceNameProperty, value); }
        }
        /// <summary>
        /// Set to InputType, OutputType or ReaderType according to the device's DeviceType; stays
        /// null when no device is given or its type is none of those three.
        /// </summary>
        public Type DeviceTypeEnum { get; private set; }
        /// <summary>
        /// Typed as Enum so that one property can hold a ReaderType, OutputType or InputType value.
        /// </summary>
        public Enum SelectedAccessPoint
        {
            get { return (Enum)GetValue(SelectedAccessPointProperty); }
            set { SetValue(SelectedAccessPointProperty, value); }
        }

        public WiringAssociationItem(IBODevice device, AccessPointType apType, AccessPointSide apSide, ItemChangedCallback callback)
        {
            // The callback is stored before SelectedAccessPoint is set below, so the starting role
            // already triggers it once during construction as the property moves from its null
            // default to a value.
            m_itemChanged = callback;

            if (device != null)
            {
                Device = device.EntityGuid;
                DeviceName = device.Name;
                switch (device.DeviceType)
                {
                    case DeviceType.Input:
                        DeviceTypeEnum = typeof(InputType);
                        break;
                    case DeviceType.Output:
                        DeviceTypeEnum = typeof(OutputType);
                        break;
                    case DeviceType.Reader:
                        DeviceTypeEnum = typeof(ReaderType);
                        break;
                }
            }

            // Access point types not listed here leave SelectedAccessPoint null and do not trigger
            // the callback.
            switch (apType)
            {
                case AccessPointType.CardReader:
                    switch (apSide)
                    {
                        case AccessPointSide.Alpha:
                            SelectedAccessPoint = ReaderType.CardReaderAlpha;
                            break;

                        case AccessPointSide.Omega:
                            SelectedAccessPoint = ReaderType.CardReaderOmega;
                            break;

                        // An unrecognized side falls back to the alpha reader; the elevator case
                        // below does the same with the alpha entry sensor.
                        default:
                            SelectedAccessPoint = ReaderType.CardReaderAlpha;
                            break;
                    }
                    break;

                case AccessPointType.IntercomBuzzer:
                    SelectedAccessPoint = OutputType.Buzzer;
                    break;

                case AccessPointType.DoorLock:
                    SelectedAccessPoint = OutputType.DoorLock;
                    break;

                case AccessPointType.DoorSensor:
                    SelectedAccessPoint = InputType.DoorSensor;
                    break;

                case AccessPointType.Elevator:
                    switch (apSide)
                    {
                        case AccessPointSide.Alpha:
                            SelectedAccessPoint = InputType.EntrySensorAlpha;
                            break;

                        case AccessPointSide.Omega:
                            SelectedAccessPoint = InputType.EntrySensorOmega;
                            break;

                        default:
                            SelectedAccessPoint = InputType.EntrySensorAlpha;
                            break;
                    }
                    break;

                case AccessPointType.Rex:
                    switch (apSide)
                    {
                        case AccessPointSide.Alpha:
                            SelectedAccessPoint = InputType.RexAlpha;
                            break;

                        case AccessPointSide.Omega:
                            SelectedAccessPoint = InputType.RexOmega;
                            break;

                        // Unlike the card reader and elevator cases, an unrecognized side for Rex
                        // maps to the value covering both sides.
                        default:
                            SelectedAccessPoint = InputType.RexBoth;
                            break;
                    }
                    break;

                case AccessPointType.PullStation:
                    SelectedAccessPoint = InputType.PullStation;
                    break;
            }
        }

        /// <summary>
        /// Static change callback registered on SelectedAccessPointProperty; it fires only when the
        /// value actually changes and hands the change to the instance.
        /// </summary>
        private static void OnSelectedAccessPointPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = d as WiringAssociationItem;
            if (sender != null)
            {
                sender.OnSelectedAccessPointChanged();
            }
        }

        private void OnSelectedAccessPointChanged()
        {
            if (m_itemChanged != null)
            {
                m_itemChanged();
            }
        }

        /// <summary>
        /// Registered without metadata, so Device defaults to Guid.Empty and DeviceName to null
        /// until the constructor receives a device.
        /// </summary>
        public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register("Device", typeof(Guid), typeof(WiringAssociationItem));
        public static readonly DependencyProperty DeviceNameProperty = DependencyProperty.Register("DeviceName", typeof(string), typeof(WiringAssociationItem));
        public static readonly DependencyProperty SelectedAccessPointProperty =
            DependencyProperty.Register("SelectedAccessPoint", typeof(Enum), typeof(WiringAssociationItem), new PropertyMetadata(null, OnSelectedAccessPointPropertyChanged));
    }
}
