using System;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.StreamManagement
{
    /// <summary>
    /// Represents a command to a controller to move a PTZ device
    /// </summary>
    public class PtzCommand
    {
        /// <summary>
        /// Cached for the validate-then-parse of the command type name in TryParse.
        /// </summary>
        private static readonly Type s_ptzCommandType = typeof(PtzCommandType);

        /// <summary>
        /// Attribute names are the wire format shared with ToString; renaming one breaks parsing.
        /// </summary>
        private const string Argument1Attribute = "Arg1";
        private const string Argument2Attribute = "Arg2";
        private const string Argument3Attribute = "Arg3";
        private const string CommandElement = "PtzCommand";
        private const string CommandTypeAttribute = "Type";
        private const string UserGuidAttribute = "UserGuid";
        private const string UserAppGuidAttribute = "UserAppGuid";
        private const string CameraIdAttribute = "CameraId";

        /// <summary>
        ///     The first command argument
        /// </summary>
        public int Argument1 { get; set; }

        /// <summary>
        ///     The second command argument
        /// </summary>
        public int Argument2 { get; set; }

        /// <summary>
        ///     An XML data containing the driver-specific PTZ coordinates. This is used by the device driver.
        /// </summary>
        public string Argument3 { get; set; }

        /// <summary>
        ///     The GUID of the user sending the command
        /// </summary>
        public Guid UserGuid { get; set; }

        /// <summary>
        ///     GUID of the application that submitted the request
        /// </summary>
        public Guid UserAppGuid { get; set; }

        /// <summary>
        ///     The PTZ command type of this command
        /// </summary>
        public PtzCommandType CommandType { get; set; }

        /// <summary>
        ///     The gUID of the device to which the PTZ command refers
        /// </summary>
        public Guid EncoderId { get; set; }

        /// <summary>
        /// Default PTZ command.
        /// </summary>
        public PtzCommand()
        {
            // InvalidCommand marks a command not yet set up; ToString refuses to serialize it.
            CommandType = PtzCommandType.InvalidCommand;
        }

        /// <summary>
        /// Instantiates a PTZ command with a specific type and for two arguments
        /// </summary>
        public PtzCommand(PtzCommandType commandType, int arg1, int arg2, Guid encoderId = default(Guid))
        {
            CommandType = commandType;
            Argument1 = arg1;
            Argument2 = arg2;
            EncoderId = encoderId;
        }

        /// <summary>
        /// Instantiates a PTZ command with a specific type and for two arguments plus a 3rd argument for a XmlString
        /// </summary>
        public PtzCommand(PtzCommandType commandType, int arg1, int arg2, string arg3, Guid encoderId = default(Guid))
        {
            CommandType = commandType;
            Argument1 = arg1;
            Argument2 = arg2;
            Argument3 = arg3;
            EncoderId = encoderId;
        }

        /// <summary>
        /// Attempts to parse an XML command into a PTZ command
        /// </summary>
        /// <param name="xmlPtzCommand">the command to parse</param>
        /// <param name="ptzCommand">the resulting command instance if successful</param>
        /// <returns>True if parsed successfully, false otherwise</returns>
        public static bool TryParse(string xmlPtzCommand, out PtzCommand ptzCommand)
        {
            var result = false;
            ptzCommand = null;

            // Malformed, empty or null XML returns false.
            XDocument xmlDoc;
            try
            {
                xmlDoc = XDocument.Parse(xmlPtzCommand);
            }
            catch (XmlException)
            {
                return false;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            var commandElement = xmlDoc.Element(CommandElement);

            if (commandElement != null)
            {
                var typeAttr = commandElement.Attribute(CommandTypeAttribute);
                if (typeAttr != null)
                {
                    var commandTypeAttr = typeAttr.Value.Trim();
                    // The name must match an enum member exactly; undefined names leave ptzCommand
                    // null and return false.
                    if (commandTypeAttr.Length > 0 && Enum.IsDefined(s_ptzCommandType, commandTypeAttr))
                    {
                        // From here on the command is already assigned, so a later exception
                        // leaves a partly filled ptzCommand in the out value.
                        ptzCommand = new PtzCommand
                        {
                            CommandType = (PtzCommandType)Enum.Parse(s_ptzCommandType, commandTypeAttr)
                        };

                        var arg1Attr = commandElement.Attribute(Argument1Attribute);
                        var arg2Attr = commandElement.Attribute(Argument2Attribute);
                        var arg3Attr = commandElement.Attribute(Argument3Attribute);
                        if (arg1Attr != null && arg1Attr.Value.Length > 0)
                        {
                            // Convert.ToInt32 uses the current culture and throws on non-integer
                            // text or values outside the Int32 range, instead of returning false.
                            ptzCommand.Argument1 = Convert.ToInt32(arg1Attr.Value);
                        }

                        if (arg2Attr != null && arg2Attr.Value.Length > 0)
                        {
                            ptzCommand.Argument2 = Convert.ToInt32(arg2Attr.Value);
                        }

                        // An empty Arg3 is kept as an empty string, unlike ToString, which never
                        // writes an empty one.
                        if (arg3Attr != null)
                        {
                            ptzCommand.Argument3 = arg3Attr.Value;
                        }

                        var userGuidAttr = commandElement.Attribute(UserGuidAttribute);

                        if (userGuidAttr != null && userGuidAttr.Value.Length > 0)
                        {
                            // User GUIDs are Base64 of their UTF-8 text form, the same encoding
                            // ToString uses.
                            var rawData = Convert.FromBase64String(userGuidAttr.Value);
                            var guid = Encoding.UTF8.GetString(rawData);
                            ptzCommand.UserGuid = new Guid(guid);
                        }

                        var userAppGuidAttr = commandElement.Attribute(UserAppGuidAttribute);

                        if (userAppGuidAttr != null && userAppGuidAttr.Value.Length > 0)
                        {
                            var rawData = Convert.FromBase64String(userAppGuidAttr.Value);
                            var guid = Encoding.UTF8.GetString(rawData);
                            ptzCommand.UserAppGuid = new Guid(guid);
                        }

                        var cameraIdAttr = commandElement.Attribute(CameraIdAttribute);
                        // Unlike the other optional attributes, an empty CameraId is not skipped;
                        // Guid.Parse throws on it.
                        if (cameraIdAttr != null)
                        {
                            ptzCommand.EncoderId = Guid.Parse(cameraIdAttr.Value);
                        }

                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// see <see cref="object.ToString"/>
        /// </summary>
        public override string ToString()
        {
            // ToString is the serializer here, so an unset command type is turned into an
            // exception instead of an unparseable snippet.
            if (CommandType == PtzCommandType.InvalidCommand)
                throw new InvalidOperationException("Cannot create a Ptz command xml string when the type is set to InvalidCommand");

            // The type is written by its enum name, the form TryParse requires.
            var xmlPos = new XElement(CommandElement, new XAttribute(CommandTypeAttribute, CommandType));

            xmlPos.Add(new XAttribute(Argument1Attribute, Argument1));
            xmlPos.Add(new XAttribute(Argument2Attribute, Argument2));

            // A null or empty Argument3 is omitted, so both come back as null after a round trip.
            if (!string.IsNullOrEmpty(Argument3))
            {
                xmlPos.Add(new XAttribute(Argument3Attribute, Argument3));
            }

            var userIdString = UserGuid.ToString();
            xmlPos.Add(new XAttribute(UserGuidAttribute, Convert.ToBase64String(Encoding.UTF8.GetBytes(userIdString))));

            var userAppGuid = UserAppGuid.ToString();
            xmlPos.Add(new XAttribute(UserAppGuidAttribute, Convert.ToBase64String(Encoding.UTF8.GetBytes(userAppGuid))));

            // The encoder id is written under the CameraId name as plain GUID text, the all-zero
            // GUID when unset.
            xmlPos.Add(new XAttribute(CameraIdAttribute, EncoderId.ToString()));

            return xmlPos.ToString();
        }
    }
}
