// Written from its callers in 054 (the video content reads whether the user's snapshots carry audit metadata): the
// user's own XML document, kept in the user entity's XmlData.
using System.Xml.Serialization;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.User
{
    [XmlRoot("User")]
    public class User : XmlBusinessObjectBase
    {
        /// <summary>Whether the files the user saves (snapshots, exports) are tagged with who saved them and when.</summary>
        public bool IncludeAuditMetadata { get; set; }

        /// <summary>The user's keyboard shortcuts, as the XML of a shortcut list (UserKeyboardShortcut).</summary>
        public string KeyboardShortcuts { get; set; }

        /// <summary>The user's document the XML holds; null when the XML is empty or is not one.</summary>
        public static User Deserialize(string xml)
        {
            return (User)Deserialize(xml, typeof(User));
        }
    }
}
