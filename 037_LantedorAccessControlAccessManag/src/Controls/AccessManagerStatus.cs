using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace Lantedor.AccessControl.AccessManager.Controls
{
    /// <summary>
    /// The encapsulating of the status of Access Manager.
    /// This class is serializable with XmlSerializer.
    /// </summary>
    [Serializable]
    [XmlRoot("ActiveDirectoryStatus")]
    public class AccessManagerStatus
    {
        /// <summary>
        /// Enumeration of Access Manager connection state.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum AccessManagerConnectionState
        {
            /// <summary>
            /// Not Running.
            /// </summary>
            NotRunning,
            
            /// <summary>
            /// Not Connected.
            /// </summary>
            NotConnected,
            
            /// <summary>
            /// Connected.
            /// </summary>
            Connected,
        };

        /// <summary>
        /// The enumeration of Access Manager errors.
        /// To ensure compatibility with instanceStatusXml serialization, only add new value at the end of enumeration.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum AccessManagerError
        {
            /// <summary>
            /// Datastore.
            /// </summary>
            Datastore,

            /// <summary>
            /// Success. Meaning there is no error.
            /// </summary>
            Success,

            /// <summary>
            /// Error.
            /// </summary>
            Unknown
        };

        /// <summary>
        /// The enumeration of Access Manager states.
        /// To ensure compatibility with instanceStatusXml serialization, only add new value at the end of enumeration.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum AccessManagerState
        {
            /// <summary>
            /// Not running.
            /// </summary>
            NotRunning,

            /// <summary>
            /// Initializing.
            /// </summary>
            Initializing,

            /// <summary>
            /// Error.
            /// </summary>
            Error,

            SynchronizingUnits,

            Idle,

            DeletingExternalSystem,

            DeletingUnits
        };

        /// <summary>
        /// Set the last error which is an error that is kept until a sucessful step is performed.
        /// </summary>
        AccessManagerError m_lastError;

        /// <summary>
        /// Set the last error message which is an error that is kept until a sucessful step is performed.
        /// </summary>
        string m_lastErrorMessage;

        /// <summary>
        /// Set the Access Manager current state (instance state).
        /// </summary>
        AccessManagerState m_currentAccessManagerState;

        /// <summary>
        /// Set the Access manager connection state.
        /// </summary>
        AccessManagerConnectionState m_connectionState;

        /// <summary>
        /// A constructor.
        /// </summary>
        public AccessManagerStatus()
        {
            // A new status means not running, with no known outcome yet. LastError starts as
            // Unknown rather than Success, so a fresh status never reads as a successful step.
            m_currentAccessManagerState = AccessManagerState.NotRunning;
            m_lastError = AccessManagerError.Unknown;
            m_lastErrorMessage = "";
            m_connectionState = AccessManagerConnectionState.NotRunning;
        }

        /// <summary>
        /// Gets or sets the Access Manager status's last error.
        /// </summary>
        [XmlElement(ElementName = "LastError")]
        public AccessManagerError LastError
        {
            get
            {
                return m_lastError;
            }
            set
            {
                m_lastError = value;
            }
        }

        /// <summary>
        /// Gets or sets the Access Manager status's last error message.
        /// </summary>
        [XmlElement(ElementName = "LastErrorMessage")]
        public string LastErrorMessage
        {
            get
            {
                return m_lastErrorMessage;
            }
            set
            {
                m_lastErrorMessage = value;
            }
        }

        /// <summary>
        /// Gets or sets the Access Manager connection state.
        /// </summary>
        [XmlElement(ElementName = "ConnectionState")]
        public AccessManagerConnectionState ConnectionState
        {
            get
            {
                return m_connectionState;
            }
            set
            {
                m_connectionState = value;
            }
        }

        /// <summary>
        /// Gets or sets the Access Manager state.
        /// </summary>
        [XmlElement(ElementName = "CurrentAccessManagerState")]
        public AccessManagerState CurrentAccessManagerState
        {
            get
            {
                return m_currentAccessManagerState;
            }
            set
            {
                m_currentAccessManagerState = value;
            }
        }

        /// <summary>
        /// Is this status equal to the one passed.
        /// Used to check if the info has changed.
        /// </summary>
        /// <param name="status">Other status to compare.</param>
        /// <returns>Are this instance and the other instance different.</returns>
        public bool IsEqual(AccessManagerStatus status)
        {
            // The status argument must not be null, because its fields are read directly. All four
            // fields must match, so a change to the error message alone still counts as a change.
            return ((m_lastError == status.m_lastError) &&
                    (m_lastErrorMessage == status.m_lastErrorMessage) &&
                    (m_currentAccessManagerState == status.m_currentAccessManagerState) &&
                    (m_connectionState == status.m_connectionState));
        }

        /// <summary>
        /// Copy the values of this instance in the one passed.
        /// </summary>
        /// <param name="status">Status where values will be copied.</param>
        public void CopyTo(AccessManagerStatus status)
        {
            // Fields are written directly, so the property setters on the target are bypassed. The
            // target must not be null.
            status.m_lastError = m_lastError;
            status.m_lastErrorMessage = m_lastErrorMessage;
            status.m_currentAccessManagerState = m_currentAccessManagerState;
            status.m_connectionState = m_connectionState;
        }

        /// <summary>
        /// Deserialize the Xml in the configHost and put values in this.
        /// </summary>
        /// <param name="config">Xml configuration to deserialize.</param>
        public void SetConfig(string config)
        {
            // The Xml can be empty since the configHost can be empty.
            if (!string.IsNullOrEmpty(config))
            {
                // Any parse or deserialization failure is swallowed, and this instance keeps its
                // previous values. Callers therefore cannot tell a bad string from a good one.
                try
                {
                    // Deserialize xml config to instance
                    XmlSerializer xs = new XmlSerializer(typeof(AccessManagerStatus));
                    // DTDs are prohibited and no resolver is set, so the input cannot pull in
                    // external entities or documents.
                    using (StringReader reader = new StringReader(config))
                    using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        // The root element must be "ActiveDirectoryStatus" to match the XmlRoot
                        // attribute, or deserialization throws and no fields change. Renaming the
                        // root would break loading of status XML already written.
                        AccessManagerStatus instance = xs.Deserialize(xmlReader) as AccessManagerStatus;

                        // Update AccessManagerInstanceStatus fields from instance
                        if (instance != null)
                        {
                            // The deserialized instance is built through the constructor, so any
                            // element missing from the XML keeps its constructor default. For
                            // example, XML holding only LastError leaves the state as NotRunning
                            // and the message as "".
                            m_currentAccessManagerState = instance.m_currentAccessManagerState;
                            m_lastError = instance.m_lastError;
                            m_lastErrorMessage = instance.m_lastErrorMessage;
                            m_connectionState = instance.m_connectionState;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Serialize this instance to Xml with XmlSerializer
        /// </summary>
        public override string ToString()
        {
            string configXml;

            // The output uses the element names from the XmlElement attributes and the
            // "ActiveDirectoryStatus" root. SetConfig depends on those names, so a string produced
            // here can be passed back to SetConfig to restore all four fields.
            XmlSerializer xs = new XmlSerializer(typeof(AccessManagerStatus));
            using (StringWriter writer = new StringWriter())
            {
                xs.Serialize(writer, this);
                configXml = writer.ToString();
            }

            return configXml;
        }
    }
}
