/*
 * Holds the driver's tunable settings as an XML-serializable object with unqualified element
 * names. The constructor assigns the same constants that the DefaultValue attributes declare, so a
 * newly built instance and the serializer's notion of "default" agree, and XmlSerializer omits
 * properties still at those values when writing. The discovery class reads DiscoveryScanAddress
 * from a loaded instance.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SunapiUnitDriver
{
    [Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    public class SunapiDriverConfiguration
    {
        /// <summary>
        /// These constants feed both the DefaultValue attributes and the constructor, so changing
        /// one keeps the serializer default and the initial value in step.
        /// </summary>
        private const int DefaultInterval = 1500;
        private const int DefaultGraceDelay = 3;
        private const int DefaultConnectionLimit = 10;
        private const string DefaultDiscoveryScanAddress = "255.255.255.255";

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [DefaultValue(DefaultInterval)]
        public int EventManagerInterval { get; set; }
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [DefaultValue(DefaultGraceDelay)]
        public int EventManagerGraceDelay { get; set; }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [DefaultValue(DefaultConnectionLimit)]
        public int SystemNetServicePointManagerDefaultConnectionLimit { get; set; }

        /// <summary>Where discovery sends its scan request: the limited broadcast unless set.</summary>
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [DefaultValue(DefaultDiscoveryScanAddress)]
        public string DiscoveryScanAddress { get; set; }

        public SunapiDriverConfiguration()
        {
            EventManagerInterval = DefaultInterval;
            EventManagerGraceDelay = DefaultGraceDelay;
            SystemNetServicePointManagerDefaultConnectionLimit = DefaultConnectionLimit;
            DiscoveryScanAddress = DefaultDiscoveryScanAddress;
        }
    }
}
