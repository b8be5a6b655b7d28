/*
 * Builds the ASCII command lines sent to a unit over its text control protocol. Each command is a
 * name followed by comma-separated key=value arguments in parentheses and a CRLF terminator. Fixed
 * commands are encoded once in the static constructor and shared through properties. Parameterised
 * commands are formatted on every call, with dates passed through Converter.DateTimeToLong.
 * IsPingReply recognises the answer to PingCommand.
 */
using System;
using System.Net;
using System.Text;

namespace GarvoNo.Sdk
{
    internal static class Protocol
    {
        /// <summary>
        /// Compared in full, so a reply must carry the same CRLF ending to count as a pong.
        /// </summary>
        private const string Pong = "PONG\r\n";
        public static byte[] GetSystemInfosCommand { get; private set; }
        public static byte[] NetworkAdapterInfosCommand { get; private set; }
        public static byte[] PingCommand { get; private set; }
        public static byte[] PtzFocusAutoCommand { get; private set; }
        public static byte[] PtzGetNumberPosCommand { get; private set; }
        public static byte[] PtzHomeCommand { get; private set; }
        public static byte[] PtzIrisAutoCommand { get; private set; }
        public static byte[] PtzStopFocusCommand { get; private set; }
        public static byte[] PtzStopIrisCommand { get; private set; }
        public static byte[] ReadVideoPortsStatsCommand { get; private set; }
        public static byte[] GetParamsCommand { get; private set; }

        /// <summary>
        /// Runs once, before the first use of any member. The arrays it stores are shared by every
        /// caller, so writing into one changes that command for all of them.
        /// </summary>
        static Protocol()
        {
            PingCommand = Encoding.ASCII.GetBytes("PING\r\n");
            GetSystemInfosCommand = Encoding.ASCII.GetBytes("getSystemInfos()\r\n");
            ReadVideoPortsStatsCommand = Encoding.ASCII.GetBytes("readVideoPortsStats()\r\n");
            NetworkAdapterInfosCommand = Encoding.ASCII.GetBytes("getNetworkAdapterInfos()\r\n");
            // These commands carry a single dummy=-1 argument rather than an empty parameter list.
            PtzHomeCommand = Encoding.ASCII.GetBytes("home(dummy=-1)\r\n");
            PtzFocusAutoCommand = Encoding.ASCII.GetBytes("focusAuto(dummy=-1)\r\n");
            PtzIrisAutoCommand = Encoding.ASCII.GetBytes("irisAuto(dummy=-1)\r\n");
            PtzGetNumberPosCommand = Encoding.ASCII.GetBytes("getNumberPos(dummy=-1)\r\n");
            // The stop commands are the iris and focus commands with the value zero, so
            // GetPtzIrisCommand(0) and GetPtzFocusCommand(0) produce the same bytes.
            PtzStopIrisCommand = Encoding.ASCII.GetBytes("iris(vI=0)\r\n");
            PtzStopFocusCommand = Encoding.ASCII.GetBytes("focus(vF=0)\r\n");
            GetParamsCommand = Encoding.ASCII.GetBytes("getParams(nop=0)\r\n");
        }

        public static byte[] GetAddUdpClient(IPAddress localAddress, int localPort)
        {
            // The port is written unquoted and the address quoted in its IPAddress.ToString form,
            // and VW_SP30 is announced as the only supported protocol.
            var response = string.Format(
                "addUDPClient(port={0}, ip=\"{1}\", SupportedProtocols=\"VW_SP30\")\r\n", localPort, localAddress);
            return Encoding.ASCII.GetBytes(response);
        }

        /// <summary>
        /// Like GetRemoteCopyCommand, the dates are converted with Converter.DateTimeToLong, but
        /// the backup port is fixed.
        /// </summary>
        public static byte[] GetBackup(string source, int fps, DateTime startTime, DateTime endTime)
        {
            // The placeholders are out of argument order: {2} is the converted end date and {3}
            // the converted start date, while fps and source fill {0} and {1}. Apart from the
            // fixed port, the result matches GetRemoteCopyCommand.
            var response = string.Format(
                "rpc_remoteCopy(ProtocolVersion=\"VW_RCPY30\", WithAuthentication=true, BackupPort=57081, TsBackupEndDate={2}, TsBackupStartDate={3}, Fps={0}, SourceName=\"{1}\")\r\n",
                fps,
                source, Converter.DateTimeToLong(endTime), Converter.DateTimeToLong(startTime));
            return Encoding.ASCII.GetBytes(response);
        }

        public static byte[] GetProtectCommand(string inputName, DateTime start, DateTime end, int fps, string details)
        {
            // debut and fin hold the converted start and end. The format writes the end before the
            // start, and TsValidEnd and TsValidStart are always 0.
            var debut = Converter.DateTimeToLong(start);
            var fin = Converter.DateTimeToLong(end);
            var response = string.Format(
                "rpc_protect(Details=\"{0}\", TsValidEnd=0, TsValidStart=0, TsProtectedEnd={1}, TsProtectedStart={2}, Fps={3}, SourceName=\"{4}\")\r\n",
                details, fin,
                debut, fps, inputName);
            return Encoding.ASCII.GetBytes(response);
        }

        public static byte[] GetProtectionQuery(string inputName, int fps)
        {
            // Builds a query for the protection log of one source at one frame rate.
            string response = string.Format(
                "rpc_getProtectedLog(Fps={0}, SourceName=\"{1}\")\r\n",
                fps, inputName);
            return Encoding.ASCII.GetBytes(response);
        }

        /// <summary>
        /// Gets the command to execute to change focus.
        /// </summary>
        /// <param name="focus">The focus bascule direction.</param>
        /// <returns>Response as a byte array.</returns>
        public static byte[] GetPtzFocusCommand(int focus)
        {
            // The value is written as given, sign included: for example, -1 gives focus(vF=-1).
            var response = string.Format("focus(vF={0})\r\n", focus);
            return Encoding.ASCII.GetBytes(response);
        }

        /// <summary>
        /// Gets the command to execute to go to a preset ID.
        /// </summary>
        /// <param name="presetId">The preset id.</param>
        /// <returns>Response as a byte array.</returns>
        public static byte[] GetPtzGotoPresetCommand(int presetId)
        {
            // Same format as GetPtzSetPresetCommand apart from the command name showPrepos.
            var response = string.Format("showPrepos(position={0})\r\n", presetId);
            return Encoding.ASCII.GetBytes(response);
        }

        /// <summary>
        /// Gets the command to execute to change Iris.
        /// </summary>
        /// <param name="iris">The iris bascule direction.</param>
        /// <returns>Response as a byte array.</returns>
        public static byte[] GetPtzIrisCommand(int iris)
        {
            var response = string.Format("iris(vI={0})\r\n", iris);
            return Encoding.ASCII.GetBytes(response);
        }

        /// <summary>
        /// Gets the command to execute to move the camera.
        /// </summary>
        /// <param name="pan">The pan movement.</param>
        /// <param name="tilt">The tilt movement.</param>
        /// <param name="zoom">The zoom movement.</param>
        /// <returns>Response as a byte array.</returns>
        public static byte[] GetPtzMoveCameraCommand(int pan, int tilt, int zoom)
        {
            // All three axes always go into one command, so an axis given 0 is sent as zero rather
            // than left out.
            var response = string.Format(
                "moveCam(vP={0}, vT={1}, vZ={2})\r\n", pan, tilt, zoom);
            return Encoding.ASCII.GetBytes(response);
        }

        /// <summary>
        /// Gets the command to execute to set a preset id.
        /// </summary>
        /// <param name="presetId">The preset id.</param>
        /// <returns>Response as a byte array.</returns>
        public static byte[] GetPtzSetPresetCommand(int presetId)
        {
            var response = string.Format("setPrepos(position={0})\r\n", presetId);
            return Encoding.ASCII.GetBytes(response);
        }

        public static byte[] GetRemoteCopyCommand(string inputName, DateTime start, DateTime end, int fps, int port)
        {
            var debut = Converter.DateTimeToLong(start);
            var fin = Converter.DateTimeToLong(end);
            // The caller's port fills BackupPort: for example, port 6000 gives BackupPort=6000,
            // whereas GetBackup always sends 57081.
            var response = string.Format(
                "rpc_remoteCopy(ProtocolVersion=\"VW_RCPY30\", WithAuthentication=true, BackupPort={0}, TsBackupEndDate={1}, TsBackupStartDate={2}, Fps={3}, SourceName=\"{4}\")\r\n",
                port,
                fin,
                debut,
                fps, inputName);
            return Encoding.ASCII.GetBytes(response);
        }

        public static byte[] GetSequenceQuery(string inputName, DateTime startTime, DateTime stopTime)
        {
            var query = new StringBuilder();
            string source;
            // A null or empty name becomes the wildcard "*", the same value the query uses for the
            // other text filters.
            if (!string.IsNullOrEmpty(inputName))
            {
                source = inputName;
            }
            else
            {
                source = "*";
            }

            long startDate;
            // DateTime.MinValue is sent as 0 without conversion.
            if (startTime != DateTime.MinValue)
            {
                startDate = Converter.DateTimeToLong(startTime);
            }
            else
            {
                startDate = 0;
            }

            long endDate;
            // DateTime.MaxValue is sent as -1 without conversion. For example,
            // GetSequenceQuery(null, DateTime.MinValue, DateTime.MaxValue) yields SourceName="*",
            // StartDate=0 and EndDate=-1.
            if (stopTime != DateTime.MaxValue)
            {
                endDate = Converter.DateTimeToLong(stopTime);
            }
            else
            {
                endDate = -1;
            }

            // Arguments are appended in a fixed order, with ", " after each one except the last,
            // Type=0.
            query.Append("rpc_dbQuery(");
            query.Append("StorageQuery_StorageQuery__AlarmName=\"*\", ");
            query.Append("StorageQuery_StorageQuery__AnalyticsType=\"*\", ");
            query.Append("StorageQuery_StorageQuery__DataType=\"*\", ");
            query.AppendFormat("StorageQuery_StorageQuery__EndDate={0}, ", endDate);
            query.Append("StorageQuery_StorageQuery__ExcludeAlarm=false, ");
            query.Append("StorageQuery_StorageQuery__ExcludeMetaDataByName=false, ");
            query.Append("StorageQuery_StorageQuery__ExcludeMetaDataByValue=false, ");
            query.Append("StorageQuery_StorageQuery__ExcludeProtected=false, ");
            query.Append("StorageQuery_StorageQuery__ExcludeSrcAnalytics=false, ");
            query.Append("StorageQuery_StorageQuery__ExcludeSrcWithAnalytics=false, ");
            // MinFPS 0 and MaxFPS int.MaxValue together span the whole non-negative int range.
            query.Append("StorageQuery_StorageQuery__MaxFPS=2147483647, ");
            query.Append("StorageQuery_StorageQuery__MetaData=\"*\", ");
            query.Append("StorageQuery_StorageQuery__MinFPS=0, ");
            query.Append("StorageQuery_StorageQuery__RequireAlarm=false, ");
            query.Append("StorageQuery_StorageQuery__RequireMetaDataByName=false, ");
            query.Append("StorageQuery_StorageQuery__RequireMetaDataByValue=false, ");
            query.Append("StorageQuery_StorageQuery__RequireProtected=false, ");
            query.Append("StorageQuery_StorageQuery__RequireSrcAnalytics=false, ");
            query.Append("StorageQuery_StorageQuery__RequireSrcWithAnalytics=false, ");
            query.AppendFormat("StorageQuery_StorageQuery__SourceName=\"{0}\", ", source);
            query.AppendFormat("StorageQuery_StorageQuery__StartDate={0}, ", startDate);
            query.Append("StorageQuery_StorageQuery__Type=0");
            query.Append(")\r\n");

            // Encoding.ASCII turns any non-ASCII character, for example in a source name, into
            // '?'.
            return Encoding.ASCII.GetBytes(query.ToString());
        }

        public static byte[] GetStreamInfoCommand(string inputName, int fps)
        {
            // Offers both VW_TPKT and VW_RCPY30 as supported protocols.
            string command = string.Format(
                "rpc_getStreamInfo(Fps={0}, SourceName=\"{1}\", SupportedProtocols=\"VW_TPKT,VW_RCPY30\")\r\n",
                fps, inputName);
            return Encoding.ASCII.GetBytes(command);
        }

        /// <summary>
        /// fps is an object, so string.Format writes it through its ToString.
        /// </summary>
        public static byte[] GetUnProtectCommand(string inputName, DateTime startTime, DateTime stopTime, object fps)
        {
            var debut = Converter.DateTimeToLong(startTime);
            var fin = Converter.DateTimeToLong(stopTime);
            // As in rpc_protect, the end value is written before the start value.
            var response = string.Format(
                "rpc_unprotect(TsProtectedEnd={0}, TsProtectedStart={1}, Fps={2}, SourceName=\"{3}\")\r\n",
                fin,
                debut,
                fps,
                inputName);
            return Encoding.ASCII.GetBytes(response);
        }

        public static bool IsPingReply(string command)
        {
            // Uses culture-sensitive string comparison and needs the trailing CRLF; a null command
            // throws NullReferenceException.
            return command.CompareTo(Pong) == 0;
        }
    }
}
