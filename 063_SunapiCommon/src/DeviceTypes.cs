/*
 * Enumerations that give fixed integer values to device kinds, detection and sensitivity settings,
 * focus, iris and pattern commands, and the error codes of a device reply; some members carry a
 * Description attribute whose text can differ from the member name.
 */
using System;
using System.ComponentModel;

namespace SunapiCommon
{
    public enum DeviceType
    {
        [Description("NVR")]
        NVR = 0,

        /// <summary>
        /// The Description text is "SINGLE", not the member name, so code that reads the attribute
        /// for NWC gets a different string than ToString() returns.
        /// </summary>
        [Description("SINGLE")]
        NWC = 1
    }

    public enum SensitivityType
    {
        VeryLow = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        VeryHigh = 4
    }

    public enum DetectionType
    {
        Off = 0,
        MotionDetection = 1,
        IntelligentVideo = 2,
        /// <summary>
        /// MDAndIV, at 3, equals 1 plus 2, but the enum has no Flags attribute, so it is a member
        /// of its own rather than a combination of bits.
        /// </summary>
        MDAndIV = 3
    }

    public enum InstallationFocusMode
    {
        SimpleFocus = 0,
        Reset = 1,
        AutoFocus = 2
    }

    public enum SunapiErrorCode
    {
        /// <summary>
        /// Unknown, at 0, has no Description and is the enum's default value; UnknownError at 8 is
        /// a separate member with its own text.
        /// </summary>
        Unknown = 0,
        [Description("Invalid Submenu")]
        InvalidSubmenu = 1,
        [Description("Invalid Action")]
        InvalidAction = 2,
        [Description("Invalid Parameter")]
        InvalidParameter = 3,
        [Description("Missing Parameter")]
        MissingParameter = 4,
        [Description("Invalid Value")]
        InvalidValue = 5,
        [Description("List is full")]
        ListIsFull = 6,
        [Description("Duplicate Value")]
        DuplicateValue = 7,
        [Description("Unknown Error")]
        UnknownError = 8,
        [Description("Not Implemented")]
        NotImplemented = 9,
        [Description("Not Authorized")]
        NotAuthorized = 10,
        [Description("Cannot Access Resource")]
        CannotAccessResource = 11,
        [Description("Not Allowed")]
        NotAllowed = 12,
        [Description("Not Found")]
        NotFound = 13,
        [Description("XML Error")]
        XmlError = 14,
    }

    public enum RoiMode
    {
        Inside = 0,
        Outside = 1
    }

    public enum AlarmOutputIdleState
    {
        NormallyOpen = 0,
        NormallyClose = 1
    }

    public enum PtzFocus
    {
        Near = 0,
        Far = 1,
        Stop = 2
    }

    public enum PtzIrisMode
    {
        Manual = 0,
        Auto = 1
    }

    public enum PtzIris
    {
        Close = 0,
        Open = 1
    }

    public enum FocusMode
    {
        Auto = 0,
        Manual = 1,
        OneShotAutoFocus = 2
    }

    public enum EncoderCommand
    {
        SimpleFocus = 0
    }

    public enum PtzPatternMode
    {
        Start = 0,
        Stop = 1
    }
}
