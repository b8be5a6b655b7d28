/*
 * Adapts an OmnicastArchiverConfig, kept in one field, to IArchiverConfig. Agent id, XML
 * configuration and telnet settings are read through to that object on every get, while the dump
 * settings come from ArchiverAgentConfiguration.Default and do not change with UpdateConfig.
 * UpdateConfig swaps the held object for one rebuilt from the given config's serialized form and
 * carries the client certificate thumbprint across. The config-backed properties need the held
 * object, so they must not be read after Dispose has cleared it.
 */
namespace Lantedor.Archiver
{
    using System;
    using Lantedor.Archiver.Common;
    using Lantedor.Archiver.Entities;
    using Lantedor.Synergis.Message;
    using Lantedor.UnitControl.GxUIProxyAdapter;
    using Lantedor.VideoSurveillance.Archiver.Encryption;

    /// <summary>
    /// Class implementing IArchiverConfig for gx archiver entities.
    /// </summary>
    public class GxArchiverConfig : IArchiverConfig, IDisposable
    {
        #region Fields, locals

        private OmnicastArchiverConfig m_archiverConfig;

        private bool m_disposed;

        #endregion

        #region IArchiverConfig properties

        public Guid AgentId
        {
            get
            {
                return this.m_archiverConfig.AgentId;
            }
        }

        /// <inheritdoc/>
        public string ArchiverXmlConfiguration
        {
            get
            {
                // The XML is rebuilt from the held config on each read, so it reflects the latest
                // UpdateConfig.
                return this.m_archiverConfig.ToOmnicastXml();
            }
        }

        /// <inheritdoc/>
        public bool TelnetConsoleEnabled
        {
            get
            {
                return this.m_archiverConfig.TelnetConfiguration.Enabled;
            }
        }

        /// <inheritdoc/>
        public string TelnetConsolePassword
        {
            get
            {
                // Returns the decrypted password, not the encrypted form kept in the telnet
                // configuration.
                return this.m_archiverConfig.TelnetConfiguration.TelnetEncryptedPassword.DecryptedPassword;
            }
        }

        /// <inheritdoc/>
        public int TelnetConsolePort
        {
            get
            {
                return this.m_archiverConfig.TelnetConfiguration.Port;
            }
        }

        /// <inheritdoc/>
        public string TelnetGreetingMessage
        {
            get
            {
                return this.m_archiverConfig.TelnetConfiguration.GreetingMessage;
            }
        }

        /// <inheritdoc/>
        public bool Dump
        {
            get
            {
                return ArchiverAgentConfiguration.Default.Dump;
            }
        }

        /// <inheritdoc/>
        public string DumpPath
        {
            get
            {
                // Environment variable references are expanded on each read; for example
                // "%TEMP%\Dumps" becomes the current temp folder followed by "\Dumps".
                return Environment.ExpandEnvironmentVariables(ArchiverAgentConfiguration.Default.DumpPath);
            }
        }

        /// <inheritdoc/>
        public int DumpMinFreeSpace
        {
            get
            {
                return ArchiverAgentConfiguration.Default.DumpMinFreeSpace;
            }
        }

        /// <inheritdoc/>
        public object UIProxy
        {
            // Plain stored value, not taken from either configuration source.
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public GxArchiverConfig(OmnicastArchiverConfig archiverConfig)
        {
            this.m_archiverConfig = archiverConfig;
        }

        /// <summary>
        /// Implement IDisposable interface. Calls Dispose(true)
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dipose anything this object is using.
        /// </summary>
        /// <param name="disposing">True if Dispose was called before (so it's safe to access other managed objects)</param>
        protected void Dispose(bool disposing)
        {
            // The flag makes a second Dispose call do nothing.
            if (!m_disposed)
            {
                if (disposing)
                {
                    GC.SuppressFinalize(this);

                    // Releasing the reference is the only cleanup done here.
                    this.m_archiverConfig = null;
                }

                m_disposed = true;
            }
        }

        /// <summary>
        /// Update config.
        /// </summary>
        /// <param name="config"></param>
        public void UpdateConfig(OmnicastArchiverConfig config)
        {
            string serializedConfig = config.Serialize();
            // Keeps the object Deserialize builds from the serialized text rather than the
            // caller's instance.
            this.m_archiverConfig = OmnicastArchiverConfig.Deserialize(serializedConfig);
            // The thumbprint is set explicitly on the rebuilt instance after the serialize and
            // deserialize round trip.
            this.m_archiverConfig.SetClientCertificateThumbprint(config.GetClientCertificateThumbprint());
        }
    }
}
