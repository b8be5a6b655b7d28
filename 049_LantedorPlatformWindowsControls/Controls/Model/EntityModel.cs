using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls.Model
{
    /// <summary>
    /// The editable model of an entity in a creation or edit form (a cardholder, a visitor, a credential): its guid
    /// (empty while it is new), name and partitions, whether it is valid and whether it changed. Written from the
    /// access-control module's cardholder creator and credential pages.
    /// </summary>
    public abstract class EntityModel : DependencyObject
    {
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register(nameof(Name), typeof(string), typeof(EntityModel), new PropertyMetadata(string.Empty, OnModelPropertyChanged));

        private bool m_isDirty;

        protected EntityModel(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
            Partitions.CollectionChanged += (s, e) => IsDirty = true;
        }

        /// <summary>True to keep the picture as taken next to its resized copy.</summary>
        public static bool KeepRawImage { get; set; }

        /// <summary>Raised with the new value when the model becomes dirty or clean.</summary>
        public event EventHandler<Lantedor.EventArgs<bool>> IsDirtyChanged;

        public Lantedor.Workspace.IWorkspace Workspace { get; }

        /// <summary>The entity's guid; empty while the entity is not created.</summary>
        public Guid Entity { get; protected set; }

        public bool IsNew => Entity == Guid.Empty;

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>The partitions the entity is (or will be) a member of.</summary>
        public ObservableCollection<Guid> Partitions { get; } = new ObservableCollection<Guid>();

        /// <summary>Why the model is not valid; empty when it is.</summary>
        public virtual string ErrorMessage => string.IsNullOrWhiteSpace(Name) ? "The name is empty." : string.Empty;

        public virtual bool IsValid => string.IsNullOrEmpty(ErrorMessage);

        public bool IsDirty
        {
            get { return m_isDirty; }
            set
            {
                if (m_isDirty == value)
                    return;
                m_isDirty = value;
                IsDirtyChanged?.Invoke(this, new Lantedor.EventArgs<bool>(value));
            }
        }

        /// <summary>Loads the model from the entity; the model is then clean.</summary>
        public virtual void Initialize(Guid entity)
        {
            Entity = entity;
            IsDirty = false;
        }

        private static void OnModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EntityModel)d).IsDirty = true;
        }

        /// <summary>The entity's custom field values; set by the model of each kind when it loads its entity.</summary>
        public Lantedor.Platform.Windows.Controls.CustomFields.Editor.CustomFieldsModel CustomFields { get; protected set; }

        /// <summary>True when an external system owns the entity (read from the entity; false while it is new).</summary>
        public bool IsImportedFromExternalSystem => ReadEntity()?.IsImportedFromExternalSystem ?? false;

        /// <summary>True for an entity shared from another system.</summary>
        public bool Shared => ReadEntity()?.Shared ?? false;

        /// <summary>True when the entity's running state is running.</summary>
        public bool Running => ReadEntity()?.RunningState == Lantedor.Synergis.Common.Enumerations.RunningState.Running;

        private Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity ReadEntity()
        {
            return IsNew ? null : (Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)?.Proxy?.EntityManager?.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity>(Entity);
        }

        /// <summary>
        /// True to save pictures as JPEG rather than lossless PNG (039's cardholder picture tab shrinks and converts them
        /// so); a client setting like <see cref="KeepRawImage"/>, off unless set.
        /// </summary>
        public static bool SavePictureAsJpeg { get; set; }
    }
}
