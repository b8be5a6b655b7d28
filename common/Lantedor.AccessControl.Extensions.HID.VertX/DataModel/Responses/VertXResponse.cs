using System.Linq;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Responses
{
    /// <summary>
    /// A controller's answer to a message: "1CCC;LLLL;fields;" where CCC are the last digits of the
    /// message's code and LLLL the answer's whole length; its first field is 0 or an error code below 0.
    /// </summary>
    public class VertXResponse
    {
        protected VertXResponse(string message)
        {
            RawMessage = string.Empty;
            Fields = new string[0];
            if (string.IsNullOrEmpty(message))
                return;
            var parts = message.Split(';');
            ResponseType = parts[0];
            int code;
            Code = parts.Length > 2 && int.TryParse(parts[2], System.Globalization.NumberStyles.AllowLeadingSign, null, out code) ? code : -1;
            var headerLength = parts[0].Length + 1 + (parts.Length > 1 ? parts[1].Length + 1 : 0);
            RawMessage = message.Length > headerLength ? message.Substring(headerLength).TrimEnd(';') : string.Empty;
            Fields = parts.Skip(2).Take(parts.Length > 2 && parts.Last().Length == 0 ? parts.Length - 3 : parts.Length - 2).ToArray();
        }

        /// <summary>The answer's type: "1" and the message code's last digits.</summary>
        public string ResponseType { get; private set; }

        public int Code { get; private set; }

        public string RawMessage { get; private set; }

        public string[] Fields { get; private set; }

        public virtual bool IsValid => ResponseType != null && Code >= 0;

        public string Error => IsValid ? null : RawMessage.Length == 0 ? "No answer" : "Error " + Code;

        /// <summary>The answer as the type its code names.</summary>
        public static VertXResponse Parse(string message)
        {
            switch (string.IsNullOrEmpty(message) ? null : message.Substring(0, 4))
            {
                case "1066":
                    return new DiscoverInterfacesResponse(message);
                case "1095":
                    return new InputStatusResponse(message);
                case "1017":
                    return new ReadA2DResponse(message);
                default:
                    return new VertXResponse(message);
            }
        }

        public override string ToString()
        {
            return $"{ResponseType};{RawMessage}";
        }
    }
}
