// Written from its view (CardholderPropertyPage, which names it as its presenter): a cardholder's status and
// expiration, security clearance and antipassback exemption, loaded from the cardholder and saved back to it, as the
// cardholder group's page does for a group.
using System;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Configurations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    [EntityConfigurationSubPage(EntityType.Cardholder)]
    public sealed class CardholderPropertyPagePresenter : ConfigurationSubPagePresenter
    {
        private AccessStatus m_accessStatus;
        private ExpirationMode m_expirationMode;
        private DateTime m_activationDate;
        private DateTime m_expirationDate;
        private int m_expirationDuration;
        private int m_accessPermissionLevel;
        private bool m_isAccessPermissionLevelInherited;
        private bool m_antipassbackExemption;
        private bool m_isAntipassbackExemptionInherit;

        /// <summary>Raised when the status and expiration were reloaded from the cardholder.</summary>
        public event EventHandler StatusUpdated;

        public IBOCardholder Cardholder { get; private set; }

        public AccessStatus AccessStatus
        {
            get { return m_accessStatus; }
            set { m_accessStatus = value; OnChanged(); }
        }

        public ExpirationMode ExpirationMode
        {
            get { return m_expirationMode; }
            set { m_expirationMode = value; OnChanged(); }
        }

        public DateTime ActivationDate
        {
            get { return m_activationDate; }
            set { m_activationDate = value; OnChanged(); }
        }

        public DateTime ExpirationDate
        {
            get { return m_expirationDate; }
            set { m_expirationDate = value; OnChanged(); }
        }

        public int ExpirationDuration
        {
            get { return m_expirationDuration; }
            set { m_expirationDuration = value; OnChanged(); }
        }

        /// <summary>An explicit level is the cardholder's own: setting one stops inheriting the groups' level.</summary>
        public int AccessPermissionLevel
        {
            get { return m_accessPermissionLevel; }
            set { m_accessPermissionLevel = value; m_isAccessPermissionLevelInherited = false; OnChanged(); }
        }

        public bool IsAccessPermissionLevelInherited
        {
            get { return m_isAccessPermissionLevelInherited; }
            set { m_isAccessPermissionLevelInherited = value; OnChanged(); }
        }

        /// <summary>An explicit exemption is the cardholder's own: setting one stops inheriting the groups' one.</summary>
        public bool AntipassbackExemption
        {
            get { return m_antipassbackExemption; }
            set { m_antipassbackExemption = value; m_isAntipassbackExemptionInherit = false; OnChanged(); }
        }

        /// <summary>The exemption stored on the cardholder; null before one is loaded.</summary>
        public bool? AntipassbackExemptionCurrentValue { get; private set; }

        public bool IsAntipassbackExemptionInherit
        {
            get { return m_isAntipassbackExemptionInherit; }
            set { m_isAntipassbackExemptionInherit = value; OnChanged(); }
        }

        public override bool IsAccessControlRelated => true;

        public override IConfigurationSubPageView CreateView()
        {
            return new CardholderPropertyPage();
        }

        public override void RefreshData()
        {
            // Loading: the values come from the cardholder, not the user, and do not mark the page modified.
            State = ModelState.Loading;
            try
            {
                Reload();
            }
            finally
            {
                State = ModelState.Ready;
            }
        }

        protected override bool ResetState(bool removeFromCache)
        {
            var resetState = base.ResetState(removeFromCache);
            RefreshData();
            return resetState;
        }

        protected override bool SaveState(bool beforeUnloading)
        {
            if (Cardholder == null)
            {
                return false;
            }

            Cardholder.AccessStatus = AccessStatus;
            Cardholder.ExpirationMode = ExpirationMode;
            Cardholder.ActivationDate = ActivationDate;
            Cardholder.ExpirationDate = ExpirationDate;
            Cardholder.ExpirationDuration = ExpirationDuration;
            Cardholder.AccessPermissionLevel = AccessPermissionLevel;
            Cardholder.InheritAccessPermissionLevelFromParentGroup = IsAccessPermissionLevelInherited;
            Cardholder.AntipassbackExemption = AntipassbackExemption;
            Cardholder.AntipassbackExemptionIsInherited = IsAntipassbackExemptionInherit;
            return base.SaveState(beforeUnloading);
        }

        private void Reload()
        {
            Cardholder = Entity as IBOCardholder;
            if (Cardholder == null)
            {
                return;
            }

            AccessStatus = Cardholder.AccessStatus;
            ExpirationMode = Cardholder.ExpirationMode;
            ActivationDate = Cardholder.ActivationDate;
            ExpirationDate = Cardholder.ExpirationDate;
            ExpirationDuration = Cardholder.ExpirationDuration;
            // The level and exemption first, then whether they are inherited: setting them turns inheriting off.
            AccessPermissionLevel = Cardholder.AccessPermissionLevel;
            IsAccessPermissionLevelInherited = Cardholder.InheritAccessPermissionLevelFromParentGroup;
            AntipassbackExemption = Cardholder.AntipassbackExemption;
            AntipassbackExemptionCurrentValue = Cardholder.AntipassbackExemption;
            IsAntipassbackExemptionInherit = Cardholder.AntipassbackExemptionIsInherited;
            StatusUpdated?.Invoke(this, EventArgs.Empty);
        }

        private void OnChanged()
        {
            if (State == ModelState.Ready)
            {
                FireConfigurationChanged();
            }
        }
    }
}
