// Written from its callers (the quick cardholder configuration control and its popup): the cardholder's groups and
// credentials as the control edits them. RefreshData reads the cardholder's credentials; SaveState writes the groups
// chosen as the cardholder's parents (each group's hierarchical children).
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Module.Configurations
{
    public class CardholderConfigurationCtlPresenter : ConfigurationSubPagePresenter
    {
        /// <summary>The cardholder the control edits: its entity and the groups it is a member of.</summary>
        public sealed class CardholderData
        {
            public Guid Entity { get; set; }

            public ObservableCollection<Guid> CardholderGroups { get; set; } = new ObservableCollection<Guid>();
        }

        private ObservableCollection<Guid> m_credentials = new ObservableCollection<Guid>();

        public CardholderData Cardholder { get; private set; } = new CardholderData();

        /// <summary>True while the popup creates a new cardholder (one credential chosen from a combo).</summary>
        public bool IsCreationMode { get; set; }

        public ObservableCollection<Guid> Credentials
        {
            get { return m_credentials; }
            set
            {
                m_credentials = value ?? new ObservableCollection<Guid>();
                FireConfigurationChanged();
            }
        }

        public event EventHandler Refreshed;

        public override IConfigurationSubPageView CreateView()
        {
            return new CardholderConfigurationCtl();
        }

        public override void RefreshData()
        {
            var cardholder = Entity as IBOCardholder;
            var groups = Cardholder.Entity == EntityGuid ? Cardholder.CardholderGroups : new ObservableCollection<Guid>();
            Cardholder = new CardholderData { Entity = EntityGuid, CardholderGroups = groups };
            m_credentials = new ObservableCollection<Guid>(cardholder == null ? Enumerable.Empty<Guid>() : cardholder.Credentials);
            Refreshed?.Invoke(this, EventArgs.Empty);
        }

        protected override bool SaveState(bool beforeUnloading)
        {
            if (Proxy == null || Entity == null)
                return false;
            foreach (var groupGuid in Cardholder.CardholderGroups)
            {
                var group = Proxy.EntityManager.GetEntity<IBOEntity>(groupGuid);
                if (group != null && !group.HierarchicalChildren.Contains(EntityGuid))
                    group.AddHierarchicalChildren(EntityGuid);
            }
            return base.SaveState(beforeUnloading);
        }
    }
}
