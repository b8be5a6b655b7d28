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
        // A delegate the credentials tab also reads (it detaches itself only when handlers are attached).
        public EventHandler<CardholderModelEventArgs> EntityChanged;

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

        /// <summary>The access rules the cardholder's groups (and their parent groups) give it.</summary>
        public IList<Guid> GetInheritedRules()
        {
            var manager = Workspace?.Proxy?.EntityManager;
            if (manager == null || Cardholder == null)
                return new List<Guid>();
            var groups = new HashSet<Guid>();
            foreach (Guid group in Cardholder.CardholderGroups)
            {
                groups.Add(group);
                var parents = new List<Guid>();
                manager.GetEntity<IBOCardholderGroup>(group)?.GetAllHierarchicalParents(ref parents);
                groups.UnionWith(parents);
            }
            return manager.GetEntityList(EntityType.AccessRule)
                .Select(g => manager.GetEntity<IBOAccessPointRule>(g))
                .Where(r => r != null && r.Cardholders != null && r.Cardholders.Any(groups.Contains))
                .Select(r => r.EntityGuid)
                .ToList();
        }

        /// <summary>The access rules the directory applies to the saved cardholder, directly or through its groups.</summary>
        public IList<Guid> GetRelatedRules()
        {
            var manager = Workspace?.Proxy?.EntityManager;
            if (manager == null || Cardholder == null || Cardholder.IsNew)
                return new List<Guid>();
            return manager.GetEntityList(EntityType.AccessRule)
                .Select(g => manager.GetEntity<IBOAccessPointRule>(g))
                .Where(r => r != null && r.AllCardholders != null && r.AllCardholders.Contains(Cardholder.Entity))
                .Select(r => r.EntityGuid)
                .ToList();
        }

        /// <summary>
        /// Saves the cardholder: a new one is created, the model's values are put on it, the access rules the user
        /// added or removed list it or not, and the proxy sends it all to the Directory. False when nothing was
        /// written (no connection, an invalid model, an update refused); the model is then left as it was.
        /// </summary>
        public bool SaveEntity()
        {
            var manager = Workspace?.Proxy?.EntityManager;
            if (manager == null || Cardholder == null || !Cardholder.IsValid)
                return false;
            var cardholder = Cardholder.IsNew
                ? manager.CreateEntity<IBOCardholder>(Cardholder.EntityType)
                : manager.GetEntity<IBOCardholder>(Cardholder.Entity);
            if (cardholder == null)
                return false;
            var previousRules = GetDirectlyRelatedAccessRules();
            cardholder.BeginEdit();
            Cardholder.ApplyTo(cardholder);
            cardholder.EndEdit();
            foreach (Guid ruleGuid in previousRules.Union(DirectlyRelatedAccessRules).ToList())
            {
                var rule = manager.GetEntity<IBOAccessPointRule>(ruleGuid);
                if (rule == null || rule.Cardholders == null)
                    continue;
                bool listed = rule.Cardholders.Contains(cardholder.EntityGuid);
                bool wanted = DirectlyRelatedAccessRules.Contains(ruleGuid);
                if (listed == wanted)
                    continue;
                rule.BeginEdit();
                if (wanted)
                    rule.Cardholders.Add(cardholder.EntityGuid);
                else
                    rule.Cardholders.Remove(cardholder.EntityGuid);
                rule.EndEdit();
            }
            if (!manager.UpdateDS())
                return false;
            Cardholder.Initialize(cardholder.EntityGuid);
            return true;
        }

        /// <summary>The cardholder field extractors other modules registered in the workspace.</summary>
        public IList<ICardholderFieldsExtractor> CardholderFieldsExtractors
        {
            get
            {
                var components = ((Lantedor.Workspace.IWorkspace)Workspace)?.Components?[Lantedor.Synergis.Common.Interfaces.Components.Components.CardholderFieldsExtractor];
                return components == null ? new List<ICardholderFieldsExtractor>() : components.OfType<ICardholderFieldsExtractor>().ToList();
            }
        }

        public bool HasCardholderFieldsExtractors => CardholderFieldsExtractors.Count > 0;

        public bool HasManyCardholderFieldsExtractors => CardholderFieldsExtractors.Count > 1;

        /// <summary>The extractor the import uses; the first one registered until the user chooses.</summary>
        public ICardholderFieldsExtractor SelectedCardholderFieldsExtractor { get; set; }

        /// <summary>Fills the cardholder's fields with the chosen extractor.</summary>
        public void Import()
        {
            var extractor = SelectedCardholderFieldsExtractor ?? CardholderFieldsExtractors.FirstOrDefault();
            if (extractor != null && Cardholder != null)
                extractor.Extract(Cardholder);
        }

        /// <summary>Shows the model's status and validity period again (after a visitor was read back from the archive).</summary>
        public void ReloadStatusExpirationControl()
        {
            CardholderStatusExpirationChanged?.Invoke(this, new CardholderModelEventArgs(Cardholder));
        }

        /// <summary>
        /// Opens the report task in the active monitor. The report pages are not in this checkout, so the entities it
        /// is asked about (the cardholder, its credentials) are not handed to it.
        /// </summary>
        public void CreateReport(Guid reportGuid, IEnumerable<Guid> entities = null)
        {
            var pageService = ((Lantedor.Workspace.IWorkspace)Workspace)?.Services?.Get<Lantedor.Synergis.Common.Interfaces.Services.IPageService>();
            var monitor = ((Lantedor.Workspace.IWorkspace)Workspace)?.ActiveMonitor;
            if (pageService != null && monitor != null && reportGuid != Guid.Empty)
                pageService.CreateTask(reportGuid, monitor.Id);
        }

        public void Dispose()
        {
            CredentialsPresenter = null;
            m_cardholder = null;
        }
    }
}
