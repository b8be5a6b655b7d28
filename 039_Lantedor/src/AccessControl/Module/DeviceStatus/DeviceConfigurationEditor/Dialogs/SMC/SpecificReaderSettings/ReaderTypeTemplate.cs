/*
 * Holds one set of reader type settings so it can be compared, value by value, either with another
 * template or with a MercuryReaderSettings object, to tell whether reader settings have changed.
 * Both Equals overloads check the same set of properties in the same order, joined with &&, so
 * checking stops at the first mismatch and any difference gives false.
 */
using System;
using Lantedor.AccessControl.Common;
using Lantedor.AccessControl.Common.Enumerations;

namespace Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificReaderSettings
{
    /// <summary>
    /// Helper class to track reader type settings changes
    /// </summary>
    public class ReaderTypeTemplate: IEquatable<ReaderTypeTemplate>
    {
        public MercuryReaderType MercuryReaderType { get; set; }
        public KeypadMode KeypadMode { get; set; }
        public LedDriveMode LedDriveMode { get; set; }
        public bool WiegandPulses { get; set; }
        public bool TrimZeroBits { get; set; }
        public bool FormatToNibbleArray { get; set; }
        public bool AllowBidirectionalMagDecode { get; set; }
        public bool AllowNorthernMagDecode { get; set; }
        public bool Casi1WireF2F { get; set; }
        public bool Supervised { get; set; }
        public bool InputsComeFromReader { get; set; }
        public bool Secured { get; set; }
        public bool SmartCard { get; set; }
        public bool Tracing { get; set; }
        public AvailableOSDPBaudRates BaudRate { get; set; }
        public int Address { get; set; }


        /// <summary>
        /// Implements IEquatable&lt;ReaderTypeTemplate&gt;; other must not be null, because its
        /// properties are read directly and a null argument throws NullReferenceException.
        /// </summary>
        public bool Equals(ReaderTypeTemplate other)
        {
            // Enums and bools compare by value and Address compares as an int, so two distinct
            // template objects filled with the same settings are equal; the same settings with
            // Address 1 and Address 2 give false.
            return
                KeypadMode == other.KeypadMode &&
                LedDriveMode == other.LedDriveMode &&
                Secured == other.Secured &&
                SmartCard == other.SmartCard &&
                Tracing == other.Tracing &&
                BaudRate == other.BaudRate &&
                Address == other.Address &&
                WiegandPulses == other.WiegandPulses &&
                TrimZeroBits == other.TrimZeroBits &&
                FormatToNibbleArray == other.FormatToNibbleArray &&
                AllowBidirectionalMagDecode == other.AllowBidirectionalMagDecode &&
                AllowNorthernMagDecode == other.AllowNorthernMagDecode &&
                Casi1WireF2F == other.Casi1WireF2F &&
                Supervised == other.Supervised &&
                InputsComeFromReader == other.InputsComeFromReader;
        }

        /// <summary>
        /// Compares this ReaderTypeTemplate instance with a reader instance.
        /// This method will return false if any of the values are different.
        /// </summary>
        /// <param name="other">Reader instance to compare to this ReaderTypeTemplate instance</param>
        /// <returns>True if values are the same, otherwise false</returns>
        public bool Equals(MercuryReaderSettings other)
        {
            // Runs the same checks in the same order as the other overload, so a template and a
            // reader holding the same values give true; a null reader throws
            // NullReferenceException as soon as its first property is read.
            return
                KeypadMode == other.KeypadMode &&
                LedDriveMode == other.LedDriveMode &&
                Secured == other.Secured &&
                SmartCard == other.SmartCard &&
                Tracing == other.Tracing &&
                BaudRate == other.BaudRate &&
                Address == other.Address &&
                WiegandPulses == other.WiegandPulses &&
                TrimZeroBits == other.TrimZeroBits &&
                FormatToNibbleArray == other.FormatToNibbleArray &&
                AllowBidirectionalMagDecode == other.AllowBidirectionalMagDecode &&
                AllowNorthernMagDecode == other.AllowNorthernMagDecode &&
                Casi1WireF2F == other.Casi1WireF2F &&
                Supervised == other.Supervised &&
                InputsComeFromReader == other.InputsComeFromReader;
        }
    }
}
