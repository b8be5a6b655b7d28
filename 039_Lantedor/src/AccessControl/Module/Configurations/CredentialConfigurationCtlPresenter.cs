// Written from its callers (the quick credential configuration control and its popup): the credential the control
// enters, by hand or read automatically, kept until the popup creates the credential from it.
using System;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Interfaces.Credentials;

namespace Lantedor.AccessControl.Module.Configurations
{
    public class CredentialConfigurationCtlPresenter : ConfigurationSubPagePresenter
    {
        /// <summary>True while the popup creates a new credential; an existing credential is only shown.</summary>
        public bool IsCreationMode { get; set; }

        /// <summary>True when the credential is read by a reader rather than typed.</summary>
        public bool IsAutomaticCreation { get; set; }

        public bool IsCredentialValid { get; set; }

        public CredentialType CredentialType { get; set; }

        public string UniqueID { get; set; }

        public string XmlData { get; set; }

        public event EventHandler Refreshed;

        public override IConfigurationSubPageView CreateView()
        {
            return new CredentialConfigurationCtl();
        }

        public override void RefreshData()
        {
            Refreshed?.Invoke(this, EventArgs.Empty);
        }
    }
}
