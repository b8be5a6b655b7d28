/*
 * Holds a credential format's fields and round-trips them through one XML element with one
 * attribute per field. Serialize produces the text the credential payload stores, and Deserialize
 * parses that text back into a new instance.
 */
using System;
using System.Xml.Linq;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl.Implementation
{
    /// <summary>A credential's format and data, kept on the credential as one XML element.</summary>
    internal class CredentialFormat : ICredentialFormat
    {
        public int BitLength { get; set; }
        public CredentialType Type { get; set; }
        public string RawData { get; set; }
        public string Name { get; set; }
        public Guid FormatId { get; set; }
        public string Code { get; set; }

        public string Serialize()
        {
            // Null strings are written as empty attributes, so they come back as empty strings
            // rather than null. Type is written by its enum name, which Deserialize parses back
            // with Enum.Parse.
            return new XElement("CredentialFormat",
                new XAttribute("FormatId", FormatId), new XAttribute("Name", Name ?? string.Empty),
                new XAttribute("Type", Type), new XAttribute("BitLength", BitLength),
                new XAttribute("RawData", RawData ?? string.Empty), new XAttribute("Code", Code ?? string.Empty)).ToString();
        }

        /// <summary>The format <see cref="Serialize"/> wrote; null for none.</summary>
        public static CredentialFormat Deserialize(string serialized)
        {
            if (string.IsNullOrEmpty(serialized))
                return null;
            // Malformed XML, or a missing FormatId, Type or BitLength attribute, throws instead of
            // returning null.
            var element = XElement.Parse(serialized);
            return new CredentialFormat
            {
                FormatId = (Guid)element.Attribute("FormatId"),
                Name = (string)element.Attribute("Name"),
                Type = (CredentialType)Enum.Parse(typeof(CredentialType), (string)element.Attribute("Type")),
                BitLength = (int)element.Attribute("BitLength"),
                RawData = (string)element.Attribute("RawData"),
                Code = (string)element.Attribute("Code")
            };
        }
    }
}
