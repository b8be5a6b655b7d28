/*
 * An exception that keeps the error code of the failed controller call beside the usual message,
 * so handlers can branch on the code rather than on the text.
 */
using System;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api
{
    /// <summary>A controller call that failed with a code.</summary>
    public class VertXException : Exception
    {
        public VertXException(VertXErrorCodes errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public VertXErrorCodes ErrorCode { get; private set; }
    }
}
