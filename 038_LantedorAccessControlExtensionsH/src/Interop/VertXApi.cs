using System;
using System.IO;
using System.Linq;
using System.Text;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Secure.Interop
{
    /// <summary>The unit calls of a secure-mode extension that go beyond its wrapper's, each one controller message.</summary>
    public static class VertXApi
    {
        /// <summary>
        /// Sets what an output does (message 0090: target, function, state): 1 pulses it for state
        /// seconds, 2 turns it on, 3 off. The unit answers 1 (queued) or 2 (no change); below 0 an error.
        /// </summary>
        public static int CmdOutputFunction(Extension extension, int target, int functionCode, int state, CallType callType)
        {
            var message = VertXApiBase.BuildMessage("0090", target, functionCode, state);
            if (callType == CallType.Asynchronous)
            {
                System.Threading.Tasks.Task.Run(() => extension.VertXWrapper?.SendVertXCommand(message));
                return 1;
            }
            var response = extension.VertXWrapper?.Call("0090", target, functionCode, state);
            return response == null || response.ResponseType == null ? (int)VertXErrorCodes.NoAnswer : response.Code;
        }

        /// <summary>The boards of one RS-485 chain (message 0066), as the unit's answer.</summary>
        public static string DiscoverInterfaces(Extension extension, byte chain)
        {
            return extension.VertXWrapper?.SendVertXCommand(VertXApiBase.BuildMessage("0066", chain)) ?? string.Empty;
        }

        /// <summary>The unit's time zone, as the POSIX TZ string of this server's, in its /etc/TZ file.</summary>
        public static int SetSystemTimeZone(Extension extension)
        {
            var offset = TimeZoneInfo.Local.BaseUtcOffset;
            var tz = "UTC" + (offset < TimeSpan.Zero ? "+" : "-") + offset.Duration().ToString(@"hh\:mm") + "\n";
            var client = extension.CommunicationClient;
            if (client == null)
                return (int)VertXErrorCodes.NotConnected;
            return client.UploadFileStream("/etc/TZ", new MemoryStream(Encoding.ASCII.GetBytes(tz))) ? (int)VertXErrorCodes.NoErrorCode : (int)VertXErrorCodes.Refused;
        }

        /// <summary>Whether the unit's card database (as last sent) holds a card of the cardholder numbered so.</summary>
        public static string GetCardholderStatus(Extension extension, uint uniqueId)
        {
            var access = extension.ConfigManager.FileLocationManager[ConfigurationFile.AccessDatabase].FileName;
            if (!File.Exists(access))
                return "Unknown";
            return File.ReadAllLines(access).Any(l => l.Split(',')[0] == uniqueId.ToString()) ? "Present" : "Absent";
        }

        /// <summary>Asks the reader's keypad for a PIN (message 0040: interface, reader, seconds).</summary>
        public static void RequestPin(Extension extension, int interfaceId, int readerAddress, TimeSpan timeout)
        {
            extension.VertXWrapper?.Call("0040", interfaceId, readerAddress, (int)timeout.TotalSeconds);
        }

        /// <summary>Sets or clears a logical input of the IO linker (message 0041); 0 when done.</summary>
        public static int SetLogicalInputEx(Extension extension, uint logicalInput, bool isSet)
        {
            var response = extension.VertXWrapper?.Call("0041", logicalInput, isSet ? 1 : 0);
            return response == null || response.ResponseType == null ? (int)VertXErrorCodes.NoAnswer : response.IsValid ? 0 : response.Code;
        }

        /// <summary>Asks the unit to send again the events it stored while offline (message 0061).</summary>
        public static void UploadCurrentMessages(Extension extension)
        {
            extension.VertXWrapper?.Call("0061");
        }
    }
}
