using System;
using UnitDriverCommon;

namespace UnitDriverBase
{
    /// <summary>
    /// An error that already knows the status it must be answered with.
    /// </summary>
    public class ResponseMsgException : Exception
    {
        public ResponseMsgException(StatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public StatusCode StatusCode { get; private set; }
    }
}
