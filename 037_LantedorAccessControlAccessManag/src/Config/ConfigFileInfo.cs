using System;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace Lantedor.AccessControl.AccessManager.Config
{
	/// <summary>
	/// Information class about a configuration file (such as the module.xml)
	/// </summary>
	internal class ConfigFileInfo
	{
        /// <summary>
        /// the configuration xml string contents of this file
        /// </summary>
		public readonly string Contents;
        /// <summary>
        /// configuration file's last modified date
        /// </summary>
		public readonly DateTime LastModificationTime;
        /// <summary>
        /// identifier of this file
        /// </summary>
		public readonly Guid Id;

        /// <summary>
        /// constructor for a <see cref="ConfigFileInfo"/>
        /// </summary>
        /// <param name="contents">the configuration xml string contents of this file.</param>
        /// <param name="lastModificationTime">the day and time this file was last modified</param>
        /// <param name="id">the identifier of this file</param>
		public ConfigFileInfo(string contents, DateTime lastModificationTime, Guid id)
		{
			// Fields are readonly and set only here, so an instance is fixed once built.
			Contents = contents;
			LastModificationTime = lastModificationTime;
			Id = id;
		}

        /// <summary>
        /// define the element content in xml
        /// </summary>
		public XElement Content
		{
			get
			{
				// Each call builds a new element, so changes made to a returned element never
				// reach this instance.
				return new XElement("file",
                                    new XElement(Helper.FILE_CONTENTS, Contents),
                                    new XElement(Helper.LAST_MODIFICATION_DATETIME, LastModificationTime.ToString(Helper.FMT)));
			}
		}

		/// <summary>
		/// Gets the content bytes.
		/// </summary>
		/// <value>The content bytes.</value>
		public byte[] ContentBytes
		{
			get
			{
				// Encoded as UTF-8, so every character in the contents or date is kept
				// in the bytes.
				return Encoding.UTF8.GetBytes(Content.ToString());
			}
		}

        /// <summary>
        /// Parse the xml element and the id to transform it into a real <see cref="ConfigFileInfo"/>
        /// </summary>
        /// <param name="fileGuid">the identifier for this file configuration</param>
        /// <param name="xel">the xml entry</param>
        /// <returns>a valid <see cref="ConfigFileInfo"/></returns>
		public static ConfigFileInfo Parse(Guid fileGuid, XElement xel)
		{
			// The date must be in the round-trip "O" format written by Content; any other text
			// makes ParseExact throw. Node adds an empty child when one is missing, so a missing
			// date element also throws here.
			return new ConfigFileInfo(Helper.Node(xel, Helper.FILE_CONTENTS).Value, DateTime.ParseExact(Helper.Node(xel, Helper.LAST_MODIFICATION_DATETIME).Value, Helper.FMT, CultureInfo.InvariantCulture), fileGuid);
		}
	}
}
