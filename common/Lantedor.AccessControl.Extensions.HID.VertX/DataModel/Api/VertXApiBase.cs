using System;
using System.Globalization;
using Lantedor.AccessControl.Extensions;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Responses;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api
{
    /// <summary>
    /// The calls a VertX controller takes, as its messages: "CODE;LENGTH;fields;" where LENGTH is the
    /// whole message's length in four digits. The extension's wrapper sends them on its connection.
    /// </summary>
    public abstract class VertXApiBase : IMacAddressProvider, IDisposable
    {
        public enum RestartTaskResult
        {
            SUCCESS,
            FAILURE,
            NOT_CONNECTED,
        }

        /// <summary>Why a call on the gateway failed, as the enrolment reports it.</summary>
        public class VertXError
        {
            public VertXError(VertXManualEnrollmentErrors errorCode, string errorMessage)
            {
                ErrorCode = errorCode;
                ErrorMessage = errorMessage;
            }

            public VertXManualEnrollmentErrors ErrorCode { get; private set; }

            public string ErrorMessage { get; private set; }
        }

        private HiOOperationModeTransitionStateMachine m_hiOStateMachine;

        public abstract bool IsConnected { get; }

        public bool IsDisposed { get; protected set; }

        public abstract string ShortMacAddress { get; }

        public HiOOperationModeTransitionStateMachine HiOOperationModeStateMachine => m_hiOStateMachine ?? (m_hiOStateMachine = new HiOOperationModeTransitionStateMachine(this));

        /// <summary>Sends one message on the controller's connection; its answer, empty when it gives none.</summary>
        public abstract string SendVertXCommand(string command);

        public abstract bool QueryExistingInterfaces(GatewayInfo gatewayInfo, out DiscoverInterfaces discoverInterfaces, out VertXError error);

        public abstract bool BuildInterfaces(GatewayInfo gatewayInfo, out DiscoverInterfaces discoverInterfaces, out VertXError error);

        /// <summary>"CODE;LENGTH;f1;f2;...;" with LENGTH the whole message's length.</summary>
        public static string BuildMessage(string code, params object[] fields)
        {
            var payload = string.Empty;
            foreach (var field in fields)
                payload += Convert.ToString(field, CultureInfo.InvariantCulture) + ";";
            return code + ";" + (10 + payload.Length).ToString("D4") + ";" + payload;
        }

        /// <summary>Sends the message and parses the answer; a closed connection gives an empty answer.</summary>
        public VertXResponse Call(string code, params object[] fields)
        {
            if (!IsConnected)
                return VertXResponse.Parse(null);
            return VertXResponse.Parse(SendVertXCommand(BuildMessage(code, fields)));
        }

        /// <summary>The gateway's MAC, model and firmware (message 0079).</summary>
        public bool QueryGatewayInformation(out GatewayInfo gatewayInfo)
        {
            var response = Call("0079");
            gatewayInfo = response.Fields.Length >= 6 && response.ResponseType == "1079" ? new GatewayInfo(response.Fields) : null;
            return gatewayInfo != null;
        }

        /// <summary>The inputs of one board (message 0095).</summary>
        public InputStatusResponse QueryInputStatus(byte interfaceId)
        {
            return Call("0095", interfaceId) as InputStatusResponse ?? new InputStatusResponse(null);
        }

        /// <summary>Sends a board its code (or, with false, only refreshes its EEPROM) (message 0094); 0 when done.</summary>
        public int DownloadInterfaceCode(byte interfaceId, bool code)
        {
            return Result(Call("0094", interfaceId, code ? 1 : 0));
        }

        /// <summary>Restarts one of the gateway's tasks (message 0012).</summary>
        public RestartTaskResult RestartTask(GatewayTask task, out int errorCode)
        {
            if (!IsConnected)
            {
                errorCode = (int)VertXErrorCodes.NotConnected;
                return RestartTaskResult.NOT_CONNECTED;
            }
            errorCode = Result(Call("0012", (int)task));
            return errorCode == 0 ? RestartTaskResult.SUCCESS : RestartTaskResult.FAILURE;
        }

        /// <summary>Installs the firmware file transferred to the gateway (message 0097); 0 when done.</summary>
        public int FirmwareUpdate(FirmwareUpgradeCommand command)
        {
            return Result(Call("0097", (int)command));
        }

        /// <summary>Sets the gateway's clock to this server's (UTC, message 0019); 0 when done.</summary>
        public int SetTime()
        {
            var now = DateTime.UtcNow;
            return Result(Call("0019", now.Month.ToString("D2"), now.Day.ToString("D2"), now.Year, now.Hour.ToString("D2"), now.Minute.ToString("D2"), now.Second.ToString("D2")));
        }

        public virtual void Dispose()
        {
            IsDisposed = true;
        }

        /// <summary>0 for an answer that succeeded, its error code, or NoAnswer.</summary>
        protected static int Result(VertXResponse response)
        {
            if (response.ResponseType == null)
                return (int)VertXErrorCodes.NoAnswer;
            return response.IsValid ? (int)VertXErrorCodes.NoErrorCode : response.Code;
        }
    }
}
