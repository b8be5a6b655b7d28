/*
 * Builds one-line trace messages of the form "text, unit identity, exception details". Every
 * overload ends with FormatDebugException, which yields an empty string when no exception is
 * given.
 */
using System;
using System.Text;
using UnitDriverCommon;

namespace LanleZa
{
    internal class ZalsanixHelpers
    {
        //--------------------------------------------------------------
        public static string BuildTraceString(string traceText, Guid unitGuid, ConnectParams connectParams = null, Exception exception = null)
        {
            // The connection's IPv4 and control port identify the unit only while its guid is
            // still Guid.Empty and connectParams was passed; otherwise the guid is printed. For
            // example, text "Connect" with an empty guid and port 80 gives "Connect Unidentified
            // unit: <IPv4>:80 " followed by any exception text.
            return string.Format("{0} {1} {2}", traceText,
                unitGuid == Guid.Empty && connectParams != null
                ? string.Format("Unidentified unit: {0}:{1}", connectParams.IPv4, connectParams.ControlPort)
                : string.Format("CameraGuid: {0}", unitGuid), FormatDebugException(exception));
        }

        //--------------------------------------------------------------
        public static string BuildTraceString(string traceText, Guid unitGuid, uint cameraNumber, Exception exception = null)
        {
            // The exception text begins with its own space, so a message with an exception shows
            // two spaces before "Exception:".
            return string.Format("{0} CameraGuid: {1} CameraNumber: {2} {3}", traceText, unitGuid, cameraNumber, FormatDebugException(exception));
        }

        //--------------------------------------------------------------
        static public string BuildTraceString(string traceText, Guid unitGuid, uint cameraNumber, int channelNumber, Exception exception = null)
        {
            return string.Format("{0} CameraGuid: {1} CameraNumber: {2} ChannelNumber: {3} {4}",
                traceText, unitGuid, cameraNumber, channelNumber, FormatDebugException(exception));
        }

        //--------------------------------------------------------------
        private static string FormatDebugException(Exception exception)
        {
            if (exception == null)
                return string.Empty;

            // The inner exception's message is added only when the outer message is non-empty. An
            // exception with an empty message therefore yields an empty string, even if it has an
            // inner exception.
            var debugString = new StringBuilder();

            if (!string.IsNullOrEmpty(exception.Message))
            {
                debugString.Append(" Exception: ").Append(exception.Message);

                if (exception.InnerException != null && !string.IsNullOrEmpty(exception.InnerException.Message))
                    debugString.Append(" InnerException: ").Append(exception.InnerException.Message);
            }

            return debugString.ToString();
        }
    }
}
