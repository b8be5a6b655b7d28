using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator.Credentials;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator
{
    /// <summary>
    /// The presenter of the cardholder creator (the identity, credentials and access rights tabs): the cardholder or
    /// visitor model it edits, the access rules given to it directly, whether it changed, and its saving. Written
    /// from the creator and its tabs.
    /// </summary>
    public class CardholderCreatorPresenter : DependencyObject, IDisposable
    {
        public static readonly DependencyProperty CanModifyStatusProperty =
            DependencyProperty.Register(nameof(CanModifyStatus), typeof(bool), typeof(CardholderCreatorPresenter), new PropertyMetadata(true));

        private CardholderModel m_cardholder;

        public CardholderCreatorPresenter(IWorkspace workspace, EntityType entityType)
        {
            Workspace = workspace;
            EntityType = entityType;
        }

        /// <summary>Raised when the presenter edits another cardholder model.</summary>
        public event EventHandler<CardholderModelEventArgs> EntityChanged;

        /// <summary>Raised when the cardholder's status or validity period changed.</summary>
        public event EventHandler<CardholderModelEventArgs> CardholderStatusExpirationChanged;

        /// <summary>Raised when the directory changed the cardholder being edited.</summary>
        public event EventHandler ProxyUpdatedCurrentCardholder;

        /// <summary>Raised when the directory deleted the cardholder being edited.</summary>
        public event EventHandler ProxyDeletedCurrentCardholder;

        /// <summary>Raised when the logged-on user's rights changed.</summary>
        public event EventHandler CurrentUserInvalidated;

        public IWorkspace Workspace { get; }

        /// <summary>Cardholder or visitor.</summary>
        public EntityType EntityType { get; set; }

        public bool CanModifyStatus
        {
            get { return (bool)GetValue(CanModifyStatusProperty); }
            set { SetValue(CanModifyStatusProperty, value); }
        }

        public CardholderModel Cardholder
        {
            get { return m_cardholder; }
            set
            {
                if (ReferenceEquals(m_cardholder, value))
                    return;
                m_cardholder = value;
                EntityChanged?.Invoke(this, new CardholderModelEventArgs(value));
            }
        }

        /// <summary>The presenter of the credentials tab.</summary>
        public CredentialsPresenter CredentialsPresenter { get; set; }

        /// <summary>The access rules given to the cardholder itself (not through its groups).</summary>
        public ObservableCollection<Guid> DirectlyRelatedAccessRules { get; } = new ObservableCollection<Guid>();

        /// <summary>Starts editing the entity (a new model for an empty guid).</summary>
        public void SetEntity(Guid entity)
        {
            CardholderModel model = EntityType == EntityType.Visitor ? new VisitorModel(Workspace) : new CardholderModel(Workspace);
            if (entity != Guid.Empty)
                model.Initialize(entity);
            DirectlyRelatedAccessRules.Clear();
            foreach (Guid rule in GetDirectlyRelatedAccessRules())
                DirectlyRelatedAccessRules.Add(rule);
            Cardholder = model;
        }

        /// <summary>Stops editing: the creator shows a new, empty cardholder.</summary>
        public void ClearEntity()
        {
            SetEntity(Guid.Empty);
        }

        /// <summary>True when the cardholder or its direct access rules changed since they were loaded.</summary>
        public bool IsEntityDirty()
        {
            return Cardholder != null && (Cardholder.IsDirty || !GetDirectlyRelatedAccessRules().OrderBy(g => g).SequenceEqual(DirectlyRelatedAccessRules.OrderBy(g => g)));
        }

        /// <summary>The access rules the directory gives the edited cardholder directly.</summary>
        public IList<Guid> GetDirectlyRelatedAccessRules()
        {
            var manager = Workspace?.Proxy?.EntityManager;
            if (manager == null || Cardholder == null || Cardholder.IsNew)
                return new List<Guid>();
            return manager.GetEntityList(EntityType.AccessRule)
                .Select(g => manager.GetEntity<IBOAccessPointRule>(g))
                .Where(r => r != null && r.Cardholders != null && r.Cardholders.Contains(Cardholder.Entity))
                .Select(r => r.EntityGuid)
                .ToList();
        }

        public void Dispose()
        {
            CredentialsPresenter = null;
            m_cardholder = null;
        }
    }
}
