// Written from its caller in 054 (the tile's record menu shows the user's shortcut of the recording command).
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.User
{
    /// <summary>A keyboard shortcut the user gave a workspace command: its key and modifier keys.</summary>
    public class UserKeyboardShortcut
    {
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(List<UserKeyboardShortcut>), new XmlRootAttribute("KeyboardShortcuts"));

        public Guid CommandId { get; set; }

        public Key Key { get; set; }

        public ModifierKeys ModifierKeys { get; set; }

        /// <summary>The shortcuts the XML lists; null when it is empty or not such a list.</summary>
        public static List<UserKeyboardShortcut> Deserialize(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            try
            {
                using (var reader = new StringReader(xml))
                    return (List<UserKeyboardShortcut>)s_serializer.Deserialize(reader);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
